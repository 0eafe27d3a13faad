/// <summary>
/// Lists rocket kinds, including coin-drop, splitter, special and crazy combinations.
/// </summary>
public enum RocketKind
{
    None,
    CoinDrop,
    Special,
    SpecialCoinDrop,
    Splitter,
    SpecialSplitter,
    Crazy,
    CrazyCoinDrop,
    CrazySplitter
}
