// Stands in for the host (Brarovo framework): logging, exceptions, UI dispatching, localization, card reading and print markup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using log4net;

namespace Brarovo.Framework {
  /// <summary>Arguments of a typed dependency property change.</summary>
  public sealed class DpChangedEventArgs<T> : EventArgs {
    public DpChangedEventArgs(T oldValue, T newValue) {
      OldValue = oldValue;
      NewValue = newValue;
    }

    public T OldValue { get; }
    public T NewValue { get; }
  }
}

namespace Brarovo.Framework.Data {
  /// <summary>Marks a field that is not serialized.</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class TransientAttribute : Attribute { }
}

namespace Brarovo.Framework.Localization {
  public sealed class Localizer {
    private readonly ResourceManager resources;

    private Localizer(ResourceManager resources) { this.resources = resources; }

    public static Localizer Create(string fileName, string baseName, Assembly assembly) {
      return new Localizer(new ResourceManager(baseName, assembly));
    }

    public string GetStringFromResources(string key) {
      return resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
    }
  }
}

namespace Brarovo.Framework.Common {
  public class BrarovoException : Exception {
    public BrarovoException(string message) : base(message) { }
  }

  public sealed class LogFactory {
    public static readonly LogFactory Instance = new LogFactory();

    public ILog GetLogger(Type type) { return LogManager.GetLogger(type); }
  }

  public sealed class LogWrapper {
    private readonly Type type;

    public LogWrapper(Type type) { this.type = type; }

    public ILog Log => LogFactory.Instance.GetLogger(type);
  }

  public sealed class Pair<TFirst, TSecond> {
    public Pair(TFirst first, TSecond second) {
      First = first;
      Second = second;
    }

    public TFirst First { get; }
    public TSecond Second { get; }
  }

  public sealed class EventArgs<T> : EventArgs {
    public EventArgs(T value) { Value = value; }

    public T Value { get; }
  }

  /// <summary>Something printed for an operation.</summary>
  public interface ICheque { }

  /// <summary>The UI thread's dispatcher. This host has no UI thread: actions run inline.</summary>
  public static class UiDispatcher {
    public static bool CheckAccess() { return false; }

    public static void Execute(Action action) { action(); }

    public static T Execute<T>(Func<T> func) { return func(); }
  }

  public static class ListExtensions {
    public static IReadOnlyList<T> AsReadOnly<T>(IList<T> list) { return new List<T>(list).AsReadOnly(); }
  }

  public static class StringExtensions {
    public static bool IsNullOrEmpty(this string value) { return string.IsNullOrEmpty(value); }

    public static bool IsNullOrWhiteSpace(this string value) { return string.IsNullOrWhiteSpace(value); }
  }
}

namespace Brarovo.Common.Extensions {
  public static class CommonExtensions {
    /// <summary>The value, or the type's default when there is none.</summary>
    public static T GetValueOrFakeDefault<T>(this T? value) where T : struct { return value ?? default(T); }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) {
      foreach (var item in items.ToList()) {
        action(item);
      }
    }

    public static bool AtLeast<T>(this IEnumerable<T> items, int count) { return items.Skip(count - 1).Any(); }

    public static bool NotIn<T>(this T value, params T[] values) { return !values.Contains(value); }
  }
}

namespace Brarovo.Framework.Common.CardProcessor {
  /// <summary>What a card parser read from a card.</summary>
  public interface ICardInfo { }

  public sealed class MagnetTrackData {
    public string Track1 { get; set; }
    public string Track2 { get; set; }
    public string Track3 { get; set; }
  }

  public sealed class CardRolledEventArgs : EventArgs {
    public CardRolledEventArgs(ICardInfo cardInfo) { CardInfo = cardInfo; }

    public ICardInfo CardInfo { get; }
  }

  public abstract class AsyncCardParser {
    public abstract string CardType { get; }
    public abstract string ParseMessage { get; }
    public abstract ICardInfo Parse(MagnetTrackData trackData);
  }
}

namespace Brarovo.Framework.Common.Print.Tags.Xml {
  public sealed class Doc : XElement { public Doc(params object[] content) : base("doc", content) { } }
  public sealed class Left : XElement { public Left(params object[] content) : base("left", content) { } }
  public sealed class Center : XElement { public Center(params object[] content) : base("center", content) { } }
  public sealed class F1 : XElement { public F1(params object[] content) : base("f1", content) { } }
  public sealed class Np : XElement { public Np() : base("np") { } }
  public sealed class Line : XElement { public Line() : base("line") { } }
  public sealed class Split : XElement { public Split(string text) : base("split", text) { } }

  public sealed class Pair : XElement {
    public Pair(object left, object right) : base("pair", new XElement("left", left), new XElement("right", right)) { }
  }

  public sealed class Fill : XElement {
    public Fill(string symbol, XElement content) : base("fill", new XAttribute("symbol", symbol), content) { }
  }
}
