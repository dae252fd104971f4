namespace ZenriNix.Models;

/// <summary>Free (Base), the three bundles, and the five products sold on their own.</summary>
public enum ProductTier
{
    Base,
    Ultimate,
    Advanced,
    AllInOne,
    FpsBoost,
    PingReducer,
    LowDelay,
    KbmOverclock,
    ControllerOverclock,
}
