namespace Brarovo.Front.Localization.Resources
{
    // This is a dictionary of resources for particular plugin
    
   public static class PlastekLocalResources
    {
        static readonly Brarovo.Framework.Localization.Localizer Localizer =
            Brarovo.Framework.Localization.Localizer.Create(
                "PlastekLocalResources.resx",
                "Brarovo.CashServer.PaymentSystem.Plastek.Resources.PlastekLocalResources",
                System.Reflection.Assembly.GetExecutingAssembly()
                );

        #region Properties
        /// <summary>
        /// gets the value by key CancelProcessing from current localization file
        /// </summary>
        public static string CancelProcessing
        {
            get { return Localizer.GetStringFromResources("CancelProcessing"); }
        }

        /// <summary>
        /// gets the value by key ChequeActivationWarning from current localization file
        /// </summary>
        public static string ChequeActivationWarning
        {
            get { return Localizer.GetStringFromResources("ChequeActivationWarning"); }
        }

        /// <summary>
        /// gets the value by key ChequeCashierPattern from current localization file
        /// </summary>
        public static string ChequeCashierPattern
        {
            get { return Localizer.GetStringFromResources("ChequeCashierPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeCashRegisterPattern from current localization file
        /// </summary>
        public static string ChequeCashRegisterPattern
        {
            get { return Localizer.GetStringFromResources("ChequeCashRegisterPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeCopy from current localization file
        /// </summary>
        public static string ChequeCopy
        {
            get { return Localizer.GetStringFromResources("ChequeCopy"); }
        }

        /// <summary>
        /// gets the value by key ChequeInfoLoginPattern from current localization file
        /// </summary>
        public static string ChequeInfoLoginPattern
        {
            get { return Localizer.GetStringFromResources("ChequeInfoLoginPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeInfoTerminalPattern from current localization file
        /// </summary>
        public static string ChequeInfoTerminalPattern
        {
            get { return Localizer.GetStringFromResources("ChequeInfoTerminalPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeOperationCompleted from current localization file
        /// </summary>
        public static string ChequeOperationCompleted
        {
            get { return Localizer.GetStringFromResources("ChequeOperationCompleted"); }
        }

        /// <summary>
        /// gets the value by key ChequeOperationFailed from current localization file
        /// </summary>
        public static string ChequeOperationFailed
        {
            get { return Localizer.GetStringFromResources("ChequeOperationFailed"); }
        }

        /// <summary>
        /// gets the value by key ChequePrintRepeatPattern from current localization file
        /// </summary>
        public static string ChequePrintRepeatPattern
        {
            get { return Localizer.GetStringFromResources("ChequePrintRepeatPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeSignature from current localization file
        /// </summary>
        public static string ChequeSignature
        {
            get { return Localizer.GetStringFromResources("ChequeSignature"); }
        }

        /// <summary>
        /// gets the value by key OperationCancelling from current localization file
        /// </summary>
        public static string OperationCancelling
        {
            get { return Localizer.GetStringFromResources("OperationCancelling"); }
        }

        /// <summary>
        /// gets the value by key PayOutProcessing from current localization file
        /// </summary>
        public static string PayOutProcessing
        {
            get { return Localizer.GetStringFromResources("PayOutProcessing"); }
        }

        /// <summary>
        /// gets the value by key Plastek from current localization file
        /// </summary>
        public static string Plastek
        {
            get { return Localizer.GetStringFromResources("Plastek"); }
        }

        /// <summary>
        /// gets the value by key StornoProcessing from current localization file
        /// </summary>
        public static string StornoProcessing
        {
            get { return Localizer.GetStringFromResources("StornoProcessing"); }
        }

        /// <summary>
        /// gets the value by key TaskAbort from current localization file
        /// </summary>
        public static string TaskAbort
        {
            get { return Localizer.GetStringFromResources("TaskAbort"); }
        }

        /// <summary>
        /// gets the value by key TaskActivateCard from current localization file
        /// </summary>
        public static string TaskActivateCard
        {
            get { return Localizer.GetStringFromResources("TaskActivateCard"); }
        }

        /// <summary>
        /// gets the value by key TaskCardInfo from current localization file
        /// </summary>
        public static string TaskCardInfo
        {
            get { return Localizer.GetStringFromResources("TaskCardInfo"); }
        }

        /// <summary>
        /// gets the value by key TaskCardReport from current localization file
        /// </summary>
        public static string TaskCardReport
        {
            get { return Localizer.GetStringFromResources("TaskCardReport"); }
        }

        /// <summary>
        /// gets the value by key TaskCloseSession from current localization file
        /// </summary>
        public static string TaskCloseSession
        {
            get { return Localizer.GetStringFromResources("TaskCloseSession"); }
        }

        /// <summary>
        /// gets the value by key TaskLockCard from current localization file
        /// </summary>
        public static string TaskLockCard
        {
            get { return Localizer.GetStringFromResources("TaskLockCard"); }
        }

        /// <summary>
        /// gets the value by key TaskOpenSession from current localization file
        /// </summary>
        public static string TaskOpenSession
        {
            get { return Localizer.GetStringFromResources("TaskOpenSession"); }
        }

        /// <summary>
        /// gets the value by key TaskOperationsReport from current localization file
        /// </summary>
        public static string TaskOperationsReport
        {
            get { return Localizer.GetStringFromResources("TaskOperationsReport"); }
        }

        /// <summary>
        /// gets the value by key TaskPayIn from current localization file
        /// </summary>
        public static string TaskPayIn
        {
            get { return Localizer.GetStringFromResources("TaskPayIn"); }
        }

        /// <summary>
        /// gets the value by key TaskPayOut from current localization file
        /// </summary>
        public static string TaskPayOut
        {
            get { return Localizer.GetStringFromResources("TaskPayOut"); }
        }

        /// <summary>
        /// gets the value by key TaskReplaceCard from current localization file
        /// </summary>
        public static string TaskReplaceCard
        {
            get { return Localizer.GetStringFromResources("TaskReplaceCard"); }
        }

        /// <summary>
        /// gets the value by key TaskSummaryReport from current localization file
        /// </summary>
        public static string TaskSummaryReport
        {
            get { return Localizer.GetStringFromResources("TaskSummaryReport"); }
        }

        /// <summary>
        /// gets the value by key TaskUnlockCard from current localization file
        /// </summary>
        public static string TaskUnlockCard
        {
            get { return Localizer.GetStringFromResources("TaskUnlockCard"); }
        }

        /// <summary>
        /// gets the value by key TaskVoid from current localization file
        /// </summary>
        public static string TaskVoid
        {
            get { return Localizer.GetStringFromResources("TaskVoid"); }
        }

        /// <summary>
        /// gets the value by key SlidePlastekCard from current localization file
        /// </summary>
        public static string SlidePlastekCard
        {
            get { return Localizer.GetStringFromResources("SlidePlastekCard"); }
        }

        /// <summary>
        /// gets the value by key ChequeBalance from current localization file
        /// </summary>
        public static string ChequeBalance
        {
            get { return Localizer.GetStringFromResources("ChequeBalance"); }
        }

        /// <summary>
        /// gets the value by key ChequeBonusSumPattern from current localization file
        /// </summary>
        public static string ChequeBonusSumPattern
        {
            get { return Localizer.GetStringFromResources("ChequeBonusSumPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeBonusTransactionIdPattern from current localization file
        /// </summary>
        public static string ChequeBonusTransactionIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeBonusTransactionIdPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeHostDatePattern from current localization file
        /// </summary>
        public static string ChequeHostDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeHostDatePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeSum from current localization file
        /// </summary>
        public static string ChequeSum
        {
            get { return Localizer.GetStringFromResources("ChequeSum"); }
        }

        /// <summary>
        /// gets the value by key ChequeReplenishment from current localization file
        /// </summary>
        public static string ChequeReplenishment
        {
            get { return Localizer.GetStringFromResources("ChequeReplenishment"); }
        }

        /// <summary>
        /// gets the value by key ChequeTransactionIdPattern from current localization file
        /// </summary>
        public static string ChequeTransactionIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeTransactionIdPattern"); }
        }

        /// <summary>
        /// gets the value by key CardType from current localization file
        /// </summary>
        public static string CardType
        {
            get { return Localizer.GetStringFromResources("CardType"); }
        }

        /// <summary>
        /// gets the value by key ChequeVoidedTransactionIdPattern from current localization file
        /// </summary>
        public static string ChequeVoidedTransactionIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeVoidedTransactionIdPattern"); }
        }

        /// <summary>
        /// gets the value by key FailedNoCardRolled from current localization file
        /// </summary>
        public static string FailedNoCardRolled
        {
            get { return Localizer.GetStringFromResources("FailedNoCardRolled"); }
        }

        /// <summary>
        /// gets the value by key ChequeSessionIdPattern from current localization file
        /// </summary>
        public static string ChequeSessionIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeSessionIdPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeCancelTransactionIdPattern from current localization file
        /// </summary>
        public static string ChequeCancelTransactionIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeCancelTransactionIdPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeTotalBalance from current localization file
        /// </summary>
        public static string ChequeTotalBalance
        {
            get { return Localizer.GetStringFromResources("ChequeTotalBalance"); }
        }

        /// <summary>
        /// gets the value by key Activation from current localization file
        /// </summary>
        public static string Activation
        {
            get { return Localizer.GetStringFromResources("Activation"); }
        }

        /// <summary>
        /// gets the value by key CashOperations from current localization file
        /// </summary>
        public static string CashOperations
        {
            get { return Localizer.GetStringFromResources("CashOperations"); }
        }

        /// <summary>
        /// gets the value by key ServiceOperations from current localization file
        /// </summary>
        public static string ServiceOperations
        {
            get { return Localizer.GetStringFromResources("ServiceOperations"); }
        }

        /// <summary>
        /// gets the value by key Reports from current localization file
        /// </summary>
        public static string Reports
        {
            get { return Localizer.GetStringFromResources("Reports"); }
        }

        /// <summary>
        /// gets the value by key Deactivation from current localization file
        /// </summary>
        public static string Deactivation
        {
            get { return Localizer.GetStringFromResources("Deactivation"); }
        }

        /// <summary>
        /// gets the value by key Replanishment from current localization file
        /// </summary>
        public static string Replanishment
        {
            get { return Localizer.GetStringFromResources("Replanishment"); }
        }

        /// <summary>
        /// gets the value by key Return from current localization file
        /// </summary>
        public static string Return
        {
            get { return Localizer.GetStringFromResources("Return"); }
        }

        /// <summary>
        /// gets the value by key CardStatusActive from current localization file
        /// </summary>
        public static string CardStatusActive
        {
            get { return Localizer.GetStringFromResources("CardStatusActive"); }
        }

        /// <summary>
        /// gets the value by key CardStatusBlocked from current localization file
        /// </summary>
        public static string CardStatusBlocked
        {
            get { return Localizer.GetStringFromResources("CardStatusBlocked"); }
        }

        /// <summary>
        /// gets the value by key CardStatusCanceled from current localization file
        /// </summary>
        public static string CardStatusCanceled
        {
            get { return Localizer.GetStringFromResources("CardStatusCanceled"); }
        }

        /// <summary>
        /// gets the value by key CardStatusNotRegistered from current localization file
        /// </summary>
        public static string CardStatusNotRegistered
        {
            get { return Localizer.GetStringFromResources("CardStatusNotRegistered"); }
        }

        /// <summary>
        /// gets the value by key CardStatusObsolete from current localization file
        /// </summary>
        public static string CardStatusObsolete
        {
            get { return Localizer.GetStringFromResources("CardStatusObsolete"); }
        }

        /// <summary>
        /// gets the value by key CardStatusReplaced from current localization file
        /// </summary>
        public static string CardStatusReplaced
        {
            get { return Localizer.GetStringFromResources("CardStatusReplaced"); }
        }

        /// <summary>
        /// gets the value by key CardStatusStopped from current localization file
        /// </summary>
        public static string CardStatusStopped
        {
            get { return Localizer.GetStringFromResources("CardStatusStopped"); }
        }

        /// <summary>
        /// gets the value by key CardStatusUnknown from current localization file
        /// </summary>
        public static string CardStatusUnknown
        {
            get { return Localizer.GetStringFromResources("CardStatusUnknown"); }
        }

        /// <summary>
        /// gets the value by key ChequeActivationDatePattern from current localization file
        /// </summary>
        public static string ChequeActivationDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeActivationDatePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeBonusPercentPattern from current localization file
        /// </summary>
        public static string ChequeBonusPercentPattern
        {
            get { return Localizer.GetStringFromResources("ChequeBonusPercentPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeExpirationDatePattern from current localization file
        /// </summary>
        public static string ChequeExpirationDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeExpirationDatePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeLastOperationDatePattern from current localization file
        /// </summary>
        public static string ChequeLastOperationDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeLastOperationDatePattern"); }
        }

        /// <summary>
        /// gets the value by key CardInfo from current localization file
        /// </summary>
        public static string CardInfo
        {
            get { return Localizer.GetStringFromResources("CardInfo"); }
        }

        /// <summary>
        /// gets the value by key CardInfoProcessing from current localization file
        /// </summary>
        public static string CardInfoProcessing
        {
            get { return Localizer.GetStringFromResources("CardInfoProcessing"); }
        }

        /// <summary>
        /// gets the value by key TaskActivateReplacedCard from current localization file
        /// </summary>
        public static string TaskActivateReplacedCard
        {
            get { return Localizer.GetStringFromResources("TaskActivateReplacedCard"); }
        }

        /// <summary>
        /// gets the value by key TaskAdjustment from current localization file
        /// </summary>
        public static string TaskAdjustment
        {
            get { return Localizer.GetStringFromResources("TaskAdjustment"); }
        }

        /// <summary>
        /// gets the value by key TaskAdjustmentMinus from current localization file
        /// </summary>
        public static string TaskAdjustmentMinus
        {
            get { return Localizer.GetStringFromResources("TaskAdjustmentMinus"); }
        }

        /// <summary>
        /// gets the value by key TaskAdjustmentPlus from current localization file
        /// </summary>
        public static string TaskAdjustmentPlus
        {
            get { return Localizer.GetStringFromResources("TaskAdjustmentPlus"); }
        }

        /// <summary>
        /// gets the value by key TaskBonus from current localization file
        /// </summary>
        public static string TaskBonus
        {
            get { return Localizer.GetStringFromResources("TaskBonus"); }
        }

        /// <summary>
        /// gets the value by key TaskBonusActivateCard from current localization file
        /// </summary>
        public static string TaskBonusActivateCard
        {
            get { return Localizer.GetStringFromResources("TaskBonusActivateCard"); }
        }

        /// <summary>
        /// gets the value by key TaskBonusPayIn from current localization file
        /// </summary>
        public static string TaskBonusPayIn
        {
            get { return Localizer.GetStringFromResources("TaskBonusPayIn"); }
        }

        /// <summary>
        /// gets the value by key TaskBonusReturn from current localization file
        /// </summary>
        public static string TaskBonusReturn
        {
            get { return Localizer.GetStringFromResources("TaskBonusReturn"); }
        }

        /// <summary>
        /// gets the value by key TaskRemoveCard from current localization file
        /// </summary>
        public static string TaskRemoveCard
        {
            get { return Localizer.GetStringFromResources("TaskRemoveCard"); }
        }

        /// <summary>
        /// gets the value by key TaskReplacePin from current localization file
        /// </summary>
        public static string TaskReplacePin
        {
            get { return Localizer.GetStringFromResources("TaskReplacePin"); }
        }

        /// <summary>
        /// gets the value by key TaskReturn from current localization file
        /// </summary>
        public static string TaskReturn
        {
            get { return Localizer.GetStringFromResources("TaskReturn"); }
        }

        /// <summary>
        /// gets the value by key ChequeBalancePattern from current localization file
        /// </summary>
        public static string ChequeBalancePattern
        {
            get { return Localizer.GetStringFromResources("ChequeBalancePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeEndDatePattern from current localization file
        /// </summary>
        public static string ChequeEndDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeEndDatePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeStartDatePattern from current localization file
        /// </summary>
        public static string ChequeStartDatePattern
        {
            get { return Localizer.GetStringFromResources("ChequeStartDatePattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeSumPattern from current localization file
        /// </summary>
        public static string ChequeSumPattern
        {
            get { return Localizer.GetStringFromResources("ChequeSumPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeTotalOperationsPattern from current localization file
        /// </summary>
        public static string ChequeTotalOperationsPattern
        {
            get { return Localizer.GetStringFromResources("ChequeTotalOperationsPattern"); }
        }

        /// <summary>
        /// gets the value by key UnknownOperationPattern from current localization file
        /// </summary>
        public static string UnknownOperationPattern
        {
            get { return Localizer.GetStringFromResources("UnknownOperationPattern"); }
        }

        /// <summary>
        /// gets the value by key TaskVerify from current localization file
        /// </summary>
        public static string TaskVerify
        {
            get { return Localizer.GetStringFromResources("TaskVerify"); }
        }

        /// <summary>
        /// gets the value by key ChequeActivationProblemsPattern from current localization file
        /// </summary>
        public static string ChequeActivationProblemsPattern
        {
            get { return Localizer.GetStringFromResources("ChequeActivationProblemsPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeActivationSumHostPattern from current localization file
        /// </summary>
        public static string ChequeActivationSumHostPattern
        {
            get { return Localizer.GetStringFromResources("ChequeActivationSumHostPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeActivationSumTerminalPattern from current localization file
        /// </summary>
        public static string ChequeActivationSumTerminalPattern
        {
            get { return Localizer.GetStringFromResources("ChequeActivationSumTerminalPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeCheckSums from current localization file
        /// </summary>
        public static string ChequeCheckSums
        {
            get { return Localizer.GetStringFromResources("ChequeCheckSums"); }
        }

        /// <summary>
        /// gets the value by key ChequeHostProblems from current localization file
        /// </summary>
        public static string ChequeHostProblems
        {
            get { return Localizer.GetStringFromResources("ChequeHostProblems"); }
        }

        /// <summary>
        /// gets the value by key ChequeNoProblems from current localization file
        /// </summary>
        public static string ChequeNoProblems
        {
            get { return Localizer.GetStringFromResources("ChequeNoProblems"); }
        }

        /// <summary>
        /// gets the value by key ChequePayInProblemsPattern from current localization file
        /// </summary>
        public static string ChequePayInProblemsPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayInProblemsPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequePayInSumHostPattern from current localization file
        /// </summary>
        public static string ChequePayInSumHostPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayInSumHostPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequePayInSumTerminalPattern from current localization file
        /// </summary>
        public static string ChequePayInSumTerminalPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayInSumTerminalPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequePayOutProblemsPattern from current localization file
        /// </summary>
        public static string ChequePayOutProblemsPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayOutProblemsPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequePayOutSumHostPattern from current localization file
        /// </summary>
        public static string ChequePayOutSumHostPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayOutSumHostPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequePayOutSumTerminalPattern from current localization file
        /// </summary>
        public static string ChequePayOutSumTerminalPattern
        {
            get { return Localizer.GetStringFromResources("ChequePayOutSumTerminalPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeProblems from current localization file
        /// </summary>
        public static string ChequeProblems
        {
            get { return Localizer.GetStringFromResources("ChequeProblems"); }
        }

        /// <summary>
        /// gets the value by key ChequeTerminalProblems from current localization file
        /// </summary>
        public static string ChequeTerminalProblems
        {
            get { return Localizer.GetStringFromResources("ChequeTerminalProblems"); }
        }

        /// <summary>
        /// gets the value by key ChequeVoidProblemsPattern from current localization file
        /// </summary>
        public static string ChequeVoidProblemsPattern
        {
            get { return Localizer.GetStringFromResources("ChequeVoidProblemsPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeVoidSumHostPattern from current localization file
        /// </summary>
        public static string ChequeVoidSumHostPattern
        {
            get { return Localizer.GetStringFromResources("ChequeVoidSumHostPattern"); }
        }

        /// <summary>
        /// gets the value by key ChequeVoidSumTerminalPattern from current localization file
        /// </summary>
        public static string ChequeVoidSumTerminalPattern
        {
            get { return Localizer.GetStringFromResources("ChequeVoidSumTerminalPattern"); }
        }

        /// <summary>
        /// gets the value by key NoUnverifiedTransactions from current localization file
        /// </summary>
        public static string NoUnverifiedTransactions
        {
            get { return Localizer.GetStringFromResources("NoUnverifiedTransactions"); }
        }

        /// <summary>
        /// gets the value by key NoUnverifiedTransactionsPattern from current localization file
        /// </summary>
        public static string NoUnverifiedTransactionsPattern
        {
            get { return Localizer.GetStringFromResources("NoUnverifiedTransactionsPattern"); }
        }

        /// <summary>
        /// gets the value by key BlockCard from current localization file
        /// </summary>
        public static string BlockCard
        {
            get { return Localizer.GetStringFromResources("BlockCard"); }
        }

        /// <summary>
        /// gets the value by key UnblockCard from current localization file
        /// </summary>
        public static string UnblockCard
        {
            get { return Localizer.GetStringFromResources("UnblockCard"); }
        }

        /// <summary>
        /// gets the value by key ChangeCard from current localization file
        /// </summary>
        public static string ChangeCard
        {
            get { return Localizer.GetStringFromResources("ChangeCard"); }
        }

        /// <summary>
        /// gets the value by key OperationReport from current localization file
        /// </summary>
        public static string OperationReport
        {
            get { return Localizer.GetStringFromResources("OperationReport"); }
        }

        /// <summary>
        /// gets the value by key TotalsReport from current localization file
        /// </summary>
        public static string TotalsReport
        {
            get { return Localizer.GetStringFromResources("TotalsReport"); }
        }

        /// <summary>
        /// gets the value by key CardReport from current localization file
        /// </summary>
        public static string CardReport
        {
            get { return Localizer.GetStringFromResources("CardReport"); }
        }

        /// <summary>
        /// gets the value by key Verify from current localization file
        /// </summary>
        public static string Verify
        {
            get { return Localizer.GetStringFromResources("Verify"); }
        }

        /// <summary>
        /// gets the value by key VerifyProcessing from current localization file
        /// </summary>
        public static string VerifyProcessing
        {
            get { return Localizer.GetStringFromResources("VerifyProcessing"); }
        }

        /// <summary>
        /// gets the value by key NoReplanishmentProduct from current localization file
        /// </summary>
        public static string NoReplanishmentProduct
        {
            get { return Localizer.GetStringFromResources("NoReplanishmentProduct"); }
        }

        /// <summary>
        /// gets the value by key PlastekReportCategory from current localization file
        /// </summary>
        public static string PlastekReportCategory
        {
            get { return Localizer.GetStringFromResources("PlastekReportCategory"); }
        }

        /// <summary>
        /// gets the value by key ChequeUnknownUser from current localization file
        /// </summary>
        public static string ChequeUnknownUser
        {
            get { return Localizer.GetStringFromResources("ChequeUnknownUser"); }
        }

        /// <summary>
        /// gets the value by key SetReportPeriod from current localization file
        /// </summary>
        public static string SetReportPeriod
        {
            get { return Localizer.GetStringFromResources("SetReportPeriod"); }
        }

        /// <summary>
        /// gets the value by key EnterCardNumberForLock from current localization file
        /// </summary>
        public static string EnterCardNumberForLock
        {
            get { return Localizer.GetStringFromResources("EnterCardNumberForLock"); }
        }

        /// <summary>
        /// gets the value by key RollUpNewCard from current localization file
        /// </summary>
        public static string RollUpNewCard
        {
            get { return Localizer.GetStringFromResources("RollUpNewCard"); }
        }

        /// <summary>
        /// gets the value by key ActivationProductNotConfigured from current localization file
        /// </summary>
        public static string ActivationProductNotConfigured
        {
            get { return Localizer.GetStringFromResources("ActivationProductNotConfigured"); }
        }

        /// <summary>
        /// gets the value by key SelectActivationProduct from current localization file
        /// </summary>
        public static string SelectActivationProduct
        {
            get { return Localizer.GetStringFromResources("SelectActivationProduct"); }
        }

        /// <summary>
        /// gets the value by key EnterOldCardNumber from current localization file
        /// </summary>
        public static string EnterOldCardNumber
        {
            get { return Localizer.GetStringFromResources("EnterOldCardNumber"); }
        }

        /// <summary>
        /// gets the value by key PlastekNotInstalled from current localization file
        /// </summary>
        public static string PlastekNotInstalled
        {
            get { return Localizer.GetStringFromResources("PlastekNotInstalled"); }
        }

        /// <summary>
        /// gets the value by key PlastekDeviceDelited from current localization file
        /// </summary>
        public static string PlastekDeviceDelited
        {
            get { return Localizer.GetStringFromResources("PlastekDeviceDelited"); }
        }

        /// <summary>
        /// gets the value by key PlastekNotStandalone from current localization file
        /// </summary>
        public static string PlastekNotStandalone
        {
            get { return Localizer.GetStringFromResources("PlastekNotStandalone"); }
        }

        /// <summary>
        /// gets the value by key PlastekNoPaymentType from current localization file
        /// </summary>
        public static string PlastekNoPaymentType
        {
            get { return Localizer.GetStringFromResources("PlastekNoPaymentType"); }
        }

        /// <summary>
        /// gets the value by key VoidTransaction from current localization file
        /// </summary>
        public static string VoidTransaction
        {
            get { return Localizer.GetStringFromResources("VoidTransaction"); }
        }

        /// <summary>
        /// gets the value by key EnterOperationNumber from current localization file
        /// </summary>
        public static string EnterOperationNumber
        {
            get { return Localizer.GetStringFromResources("EnterOperationNumber"); }
        }

        /// <summary>
        /// gets the value by key CancelLastPlastekOperationFailedFormat from current localization file
        /// </summary>
        public static string CancelLastPlastekOperationFailedFormat
        {
            get { return Localizer.GetStringFromResources("CancelLastPlastekOperationFailedFormat"); }
        }

        /// <summary>
        /// gets the value by key CancelLastPlastekOperationSuccessFormat from current localization file
        /// </summary>
        public static string CancelLastPlastekOperationSuccessFormat
        {
            get { return Localizer.GetStringFromResources("CancelLastPlastekOperationSuccessFormat"); }
        }

        /// <summary>
        /// gets the value by key PlastekCard from current localization file
        /// </summary>
        public static string PlastekCard
        {
            get { return Localizer.GetStringFromResources("PlastekCard"); }
        }

        /// <summary>
        /// gets the value by key PlastekCardHint from current localization file
        /// </summary>
        public static string PlastekCardHint
        {
            get { return Localizer.GetStringFromResources("PlastekCardHint"); }
        }

        /// <summary>
        /// gets the value by key PlastekCardNumber from current localization file
        /// </summary>
        public static string PlastekCardNumber
        {
            get { return Localizer.GetStringFromResources("PlastekCardNumber"); }
        }

        /// <summary>
        /// gets the value by key PlastekCardNumberHint from current localization file
        /// </summary>
        public static string PlastekCardNumberHint
        {
            get { return Localizer.GetStringFromResources("PlastekCardNumberHint"); }
        }

        /// <summary>
        /// gets the value by key Sum from current localization file
        /// </summary>
        public static string Sum
        {
            get { return Localizer.GetStringFromResources("Sum"); }
        }

        /// <summary>
        /// gets the value by key SumHint from current localization file
        /// </summary>
        public static string SumHint
        {
            get { return Localizer.GetStringFromResources("SumHint"); }
        }

        /// <summary>
        /// gets the value by key OperationNumber from current localization file
        /// </summary>
        public static string OperationNumber
        {
            get { return Localizer.GetStringFromResources("OperationNumber"); }
        }

        /// <summary>
        /// gets the value by key OperationNumberHint from current localization file
        /// </summary>
        public static string OperationNumberHint
        {
            get { return Localizer.GetStringFromResources("OperationNumberHint"); }
        }

        /// <summary>
        /// gets the value by key CloseSession from current localization file
        /// </summary>
        public static string CloseSession
        {
            get { return Localizer.GetStringFromResources("CloseSession"); }
        }

        /// <summary>
        /// gets the value by key OpenSession from current localization file
        /// </summary>
        public static string OpenSession
        {
            get { return Localizer.GetStringFromResources("OpenSession"); }
        }

        /// <summary>
        /// gets the value by key CloseSessionProcessing from current localization file
        /// </summary>
        public static string CloseSessionProcessing
        {
            get { return Localizer.GetStringFromResources("CloseSessionProcessing"); }
        }

        /// <summary>
        /// gets the value by key OpenSessionProcessing from current localization file
        /// </summary>
        public static string OpenSessionProcessing
        {
            get { return Localizer.GetStringFromResources("OpenSessionProcessing"); }
        }

        /// <summary>
        /// gets the value by key ErrorNoShiftId from current localization file
        /// </summary>
        public static string ErrorNoShiftId
        {
            get { return Localizer.GetStringFromResources("ErrorNoShiftId"); }
        }

        /// <summary>
        /// gets the value by key ErrorOrderContainsPlastekTypeItem from current localization file
        /// </summary>
        public static string ErrorOrderContainsPlastekTypeItem
        {
            get { return Localizer.GetStringFromResources("ErrorOrderContainsPlastekTypeItem"); }
        }

        /// <summary>
        /// gets the value by key ErrorBonusCard from current localization file
        /// </summary>
        public static string ErrorBonusCard
        {
            get { return Localizer.GetStringFromResources("ErrorBonusCard"); }
        }

        /// <summary>
        /// gets the value by key SessionAlreadyClosed from current localization file
        /// </summary>
        public static string SessionAlreadyClosed
        {
            get { return Localizer.GetStringFromResources("SessionAlreadyClosed"); }
        }

        /// <summary>
        /// gets the value by key SessionAlreadyOpen from current localization file
        /// </summary>
        public static string SessionAlreadyOpen
        {
            get { return Localizer.GetStringFromResources("SessionAlreadyOpen"); }
        }

        /// <summary>
        /// gets the value by key ChequeTotalPayment from current localization file
        /// </summary>
        public static string ChequeTotalPayment
        {
            get { return Localizer.GetStringFromResources("ChequeTotalPayment"); }
        }

        /// <summary>
        /// gets the value by key CardStatusAuthorized from current localization file
        /// </summary>
        public static string CardStatusAuthorized
        {
            get { return Localizer.GetStringFromResources("CardStatusAuthorized"); }
        }

        /// <summary>
        /// gets the value by key TaskActivateBonus from current localization file
        /// </summary>
        public static string TaskActivateBonus
        {
            get { return Localizer.GetStringFromResources("TaskActivateBonus"); }
        }

        /// <summary>
        /// gets the value by key TaskActivatePayOut from current localization file
        /// </summary>
        public static string TaskActivatePayOut
        {
            get { return Localizer.GetStringFromResources("TaskActivatePayOut"); }
        }

        /// <summary>
        /// gets the value by key TaskAuthorization from current localization file
        /// </summary>
        public static string TaskAuthorization
        {
            get { return Localizer.GetStringFromResources("TaskAuthorization"); }
        }

        /// <summary>
        /// gets the value by key TaskAutoVoidAuthorization from current localization file
        /// </summary>
        public static string TaskAutoVoidAuthorization
        {
            get { return Localizer.GetStringFromResources("TaskAutoVoidAuthorization"); }
        }

        /// <summary>
        /// gets the value by key TaskIncompleteAuthorization from current localization file
        /// </summary>
        public static string TaskIncompleteAuthorization
        {
            get { return Localizer.GetStringFromResources("TaskIncompleteAuthorization"); }
        }

        /// <summary>
        /// gets the value by key TaskPayInBonus from current localization file
        /// </summary>
        public static string TaskPayInBonus
        {
            get { return Localizer.GetStringFromResources("TaskPayInBonus"); }
        }

        /// <summary>
        /// gets the value by key TaskPayInOut from current localization file
        /// </summary>
        public static string TaskPayInOut
        {
            get { return Localizer.GetStringFromResources("TaskPayInOut"); }
        }

        /// <summary>
        /// gets the value by key TaskVoidAuthorization from current localization file
        /// </summary>
        public static string TaskVoidAuthorization
        {
            get { return Localizer.GetStringFromResources("TaskVoidAuthorization"); }
        }

        /// <summary>
        /// gets the value by key TaskConfirmAuthorization from current localization file
        /// </summary>
        public static string TaskConfirmAuthorization
        {
            get { return Localizer.GetStringFromResources("TaskConfirmAuthorization"); }
        }

        /// <summary>
        /// gets the value by key BonusOperations from current localization file
        /// </summary>
        public static string BonusOperations
        {
            get { return Localizer.GetStringFromResources("BonusOperations"); }
        }

        /// <summary>
        /// gets the value by key BonusReplanishment from current localization file
        /// </summary>
        public static string BonusReplanishment
        {
            get { return Localizer.GetStringFromResources("BonusReplanishment"); }
        }

        /// <summary>
        /// gets the value by key BonusActivate from current localization file
        /// </summary>
        public static string BonusActivate
        {
            get { return Localizer.GetStringFromResources("BonusActivate"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusCardActivate from current localization file
        /// </summary>
        public static string PlastekBonusCardActivate
        {
            get { return Localizer.GetStringFromResources("PlastekBonusCardActivate"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusCardPayIn from current localization file
        /// </summary>
        public static string PlastekBonusCardPayIn
        {
            get { return Localizer.GetStringFromResources("PlastekBonusCardPayIn"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusCardParsing from current localization file
        /// </summary>
        public static string PlastekBonusCardParsing
        {
            get { return Localizer.GetStringFromResources("PlastekBonusCardParsing"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusErrorFormat from current localization file
        /// </summary>
        public static string PlastekBonusErrorFormat
        {
            get { return Localizer.GetStringFromResources("PlastekBonusErrorFormat"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusErrorOrderSum from current localization file
        /// </summary>
        public static string PlastekBonusErrorOrderSum
        {
            get { return Localizer.GetStringFromResources("PlastekBonusErrorOrderSum"); }
        }

        /// <summary>
        /// gets the value by key PlastekBonusError from current localization file
        /// </summary>
        public static string PlastekBonusError
        {
            get { return Localizer.GetStringFromResources("PlastekBonusError"); }
        }

        /// <summary>
        /// gets the value by key PlastekValidateBonusError from current localization file
        /// </summary>
        public static string PlastekValidateBonusError
        {
            get { return Localizer.GetStringFromResources("PlastekValidateBonusError"); }
        }

        /// <summary>
        /// gets the value by key CannotPayUsingPlastek from current localization file
        /// </summary>
        public static string CannotPayUsingPlastek
        {
            get { return Localizer.GetStringFromResources("CannotPayUsingPlastek"); }
        }

        /// <summary>
        /// gets the value by key ClosePlastekSessionError from current localization file
        /// </summary>
        public static string ClosePlastekSessionError
        {
            get { return Localizer.GetStringFromResources("ClosePlastekSessionError"); }
        }

        /// <summary>
        /// gets the value by key ChequeAuthIdPattern from current localization file
        /// </summary>
        public static string ChequeAuthIdPattern
        {
            get { return Localizer.GetStringFromResources("ChequeAuthIdPattern"); }
        }

        /// <summary>
        /// gets the value by key ReturnConfirmedPaymentError from current localization file
        /// </summary>
        public static string ReturnConfirmedPaymentError
        {
            get { return Localizer.GetStringFromResources("ReturnConfirmedPaymentError"); }
        }

        /// <summary>
        /// gets the value by key WarningOnConfirm from current localization file
        /// </summary>
        public static string WarningOnConfirm
        {
            get { return Localizer.GetStringFromResources("WarningOnConfirm"); }
        }

        /// <summary>
        /// gets the value by key PlastekCardIsInactive from current localization file
        /// </summary>
        public static string PlastekCardIsInactive
        {
            get { return Localizer.GetStringFromResources("PlastekCardIsInactive"); }
        }

        /// <summary>
        /// gets the value by key PlastekInsufficientFunds from current localization file
        /// </summary>
        public static string PlastekInsufficientFunds
        {
            get { return Localizer.GetStringFromResources("PlastekInsufficientFunds"); }
        }

        /// <summary>
        /// gets the value by key PlastekInsufficientFundsAndCannotAddBecauseThereIsNoReplenishProduct from current localization file
        /// </summary>
        public static string PlastekInsufficientFundsAndCannotAddBecauseThereIsNoReplenishProduct
        {
            get { return Localizer.GetStringFromResources("PlastekInsufficientFundsAndCannotAddBecauseThereIsNoReplenishProduct"); }
        }

        /// <summary>
        /// gets the value by key PlastekInsufficientFundsAddReplenishItemsConfirmationMessageFormat from current localization file
        /// </summary>
        public static string PlastekInsufficientFundsAddReplenishItemsConfirmationMessageFormat
        {
            get { return Localizer.GetStringFromResources("PlastekInsufficientFundsAddReplenishItemsConfirmationMessageFormat"); }
        }

        /// <summary>
        /// gets the value by key PlastekAuthorizationWithReplenishPopupCaption from current localization file
        /// </summary>
        public static string PlastekAuthorizationWithReplenishPopupCaption
        {
            get { return Localizer.GetStringFromResources("PlastekAuthorizationWithReplenishPopupCaption"); }
        }

        /// <summary>
        /// gets the value by key MoreThanOnePlastekPaymentItemsWithReplenishExist from current localization file
        /// </summary>
        public static string MoreThanOnePlastekPaymentItemsWithReplenishExist
        {
            get { return Localizer.GetStringFromResources("MoreThanOnePlastekPaymentItemsWithReplenishExist"); }
        }

        /// <summary>
        /// gets the value by key PlastekPaymentItemSumCannotExceedValueFormat from current localization file
        /// </summary>
        public static string PlastekPaymentItemSumCannotExceedValueFormat
        {
            get { return Localizer.GetStringFromResources("PlastekPaymentItemSumCannotExceedValueFormat"); }
        }

        /// <summary>
        /// gets the value by key CannotAddFundsOnPlastekZeroPaymentBecauseThereIsNoReplenishProduct from current localization file
        /// </summary>
        public static string CannotAddFundsOnPlastekZeroPaymentBecauseThereIsNoReplenishProduct
        {
            get { return Localizer.GetStringFromResources("CannotAddFundsOnPlastekZeroPaymentBecauseThereIsNoReplenishProduct"); }
        }

        /// <summary>
        /// gets the value by key AddFundsOnPlastekZeroPaymentFormat from current localization file
        /// </summary>
        public static string AddFundsOnPlastekZeroPaymentFormat
        {
            get { return Localizer.GetStringFromResources("AddFundsOnPlastekZeroPaymentFormat"); }
        }

        /// <summary>
        /// gets the value by key OrderShouldContainPlastekReplenishItemsWithNonZeroCostIfPlastekPaymentSumIsZeroErrorMessage from current localization file
        /// </summary>
        public static string OrderShouldContainPlastekReplenishItemsWithNonZeroCostIfPlastekPaymentSumIsZeroErrorMessage
        {
            get { return Localizer.GetStringFromResources("OrderShouldContainPlastekReplenishItemsWithNonZeroCostIfPlastekPaymentSumIsZeroErrorMessage"); }
        }

        /// <summary>
        /// gets the value by key InvalidPlastekServiceUri from current localization file
        /// </summary>
        public static string InvalidPlastekServiceUri
        {
            get { return Localizer.GetStringFromResources("InvalidPlastekServiceUri"); }
        }
        #endregion Properties
    }
}
