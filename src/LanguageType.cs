/*
 * Names the languages the game offers; the names match the columns of the string tables.
 */
public enum LanguageType
{
    English,
    Korean,
    Japanese,
    Chinese_Simplified,
    Chinese_Traditional,
    Portuguese,
    Spanish,
    Indonesian,
    French,
    German,
    Italian,
    Russian,
    Thai,
    Turkish,
    Vietnamese,
    Hindi,
    Size
}
