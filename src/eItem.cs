/// <summary>
/// Item kinds, 18 in all; None is 0, so default(eItem) means no item.
/// </summary>
public enum eItem
{
    None,
    YinYang,
    Amulet,
    Sake,
    Bomb,
    Feather,
    Note2,
    Note3,
    Note4,
    Note5,
    Note6,
    Note7,
    Note8,
    Note9,
    Note10,
    Note11,
    Note12,
    SpiritAway,
}
