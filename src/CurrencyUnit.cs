/// <summary>
/// Fixed UI slot indexes for the melee, range and magic coin displays.
/// </summary>
public class CurrencyUnit
{
    #region UI_Index

    public const int MELEE_COIN_UI = 0;
    public const int RANGE_COIN_UI = 1;
    public const int MAGIC_COIN_UI = 2;

    #endregion
}
