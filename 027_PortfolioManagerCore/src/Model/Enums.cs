using System;

namespace PortfolioManager.Core.Model {
    [Serializable]
    public enum EXCHANGE_TYPE {
        ASX = 1
    }

    /// <summary>
    /// Other has no matching new-dialog index, so it cannot be picked there.
    /// </summary>
    [Serializable]
    public enum TRANSACTION_TYPE {
        Shares = 1,
        Options = 2,
        Warrants = 3,
        CFD = 4,
        Other = 5
    }

    [Serializable]
    public enum TRANSACTION_POSITION {
        Long = 1,
        Short = 2
    }

    /// <summary>
    /// Values start at 1, while the dialog indexes for the same actions start at 0.
    /// </summary>
    [Serializable]
    public enum TRANSACTION_ACTIVITY {
        ENTER = 1,
        DIVIDEND_REINVESTMENT = 2,
        BONUS_ISSUE = 3,
        RIGHTS_ISSUE = 4,
        EXIT = 5
    }

    /// <summary>
    /// Internal classification of an activity, separate from the user-facing activity kinds.
    /// </summary>
    [Serializable]
    public enum INTERNAL_ATV_TYPE {
        FIRST_ENTER = 1,
        NON_FIRST_ENTER = 2,
        EXIT_ENTRY = 3
    }
}

namespace PortfolioManager.Core.Model {
    /// <summary>
    /// The record kinds BullStoreHelper.getValuesForDeleteTransactionActivity restores a parent
    /// entry for: FirstEnter (1) is an exit, whose sold copies point at it; Exist (0) is the sold
    /// copy itself.
    /// </summary>
    public static class TRANSACTION_ACTIVITIES_TYPE {
        public const int Exist = 0;
        public const int FirstEnter = 1;
    }
}
