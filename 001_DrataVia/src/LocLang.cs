/// <summary>
/// The languages of the localization table, named by the codes of its header; each has SystemLanguage's number.
/// </summary>
public enum LocLang
{
    unknown = -1,
    en = 10,
    fr = 14,
    de = 15,
    ru = 30,
    zhs = 40
}
