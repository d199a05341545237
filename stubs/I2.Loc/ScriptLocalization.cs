// Stand-in for I2 Localization's generated terms: the game's English option texts.
namespace I2.Loc;

public static class ScriptLocalization
{
    public static class Options_Values
    {
        public static string Quality => "Quality";
        public static string Balanced => "Balanced";
        public static string Performance => "Performance";
        public static string UltraPerformance => "Ultra Performance";
    }
}
