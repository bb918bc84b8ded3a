/// <summary>
/// Item text kinds; YinYang is 0 here but 1 in eItem, and Note is a single member.
/// </summary>
public enum eItemText
{
    YinYang,
    Amulet,
    Sake,
    Bomb,
    Feather,
    Note,
    SpiritAway,
}
