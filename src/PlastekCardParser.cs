namespace Brarovo.CashServer.PaymentSystem.Plastek
{
	using Brarovo.CashServer.Services.Data;
	using Brarovo.Framework.Common.CardProcessor;

	using System;
	using System.Text.RegularExpressions;

	using Brarovo.Front.Localization.Resources;

	/// <summary>
	/// Парсер карт, содержащий одну дорожку, состоящую из трех полей. Поля разделяются символами "=" или "»".
	/// Поле Id содержит 11 цифр. Двенадцатая известна после чтения карты и рассчитывается с использованием алгоритма Луна. Является контрольной цифрой для обнаружении ошибки при вводе.
	/// Поле Range содержит 6 цифр. Определяет диапазон карт для данного эмитента. Поэдтому является настроечным параметром системы и при считывании не проверяется.
	/// Поле Trailer состоит из 1 или 2-х цифр. Определяет порядковый номер определенной карты, для карт с частично совпадающим номером.
	/// В последнем (чаще всего) символе поля может быть дополнительный признак из двух битов - b2 и b1. Бит b2 определяет использовался ли ввод данной карты с клавиатуры терминала, а бит b1 определяет все ли поля были введены оператором с клавиатуры.
	/// </summary>
	public sealed class PlastekCardParser : AsyncCardParser
	{
		private static readonly Regex plastekCardPattern = new Regex(@"^(\d{12}?)[»=](\d{6}?)[»=](\d{1,2}?)$", RegexOptions.Compiled);

		public override string CardType
		{
			get { return "plastek"; }
		}

		public override string ParseMessage
		{
			get { return PlastekLocalResources.PlastekBonusCardParsing; }
		}

		public override ICardInfo Parse(MagnetTrackData trackData)
		{
			if (!string.IsNullOrEmpty(trackData.Track2) && string.IsNullOrEmpty(trackData.Track1) &&
				string.IsNullOrEmpty(trackData.Track3))
			{
				string trackString = trackData.Track2;
				Match match = plastekCardPattern.Match(trackString);
				int trailer;
				if (match.Success && int.TryParse(match.Groups[3].Value, out trailer))
				{
					return new PlastekCard(match.Groups[1].Value, match.Groups[2].Value, trailer);
				}
			}
			return null;
		}
	}
}
