namespace IXRAREX.Models
{
    /// <summary>
    /// Hodnoty stránek nastavení filtrace a ohřevu, sdílené s uložením/obnovením konfigurace;
    /// view modely je předávají přes ref, proto jsou to pole.
    /// </summary>
    public static class ConfigVariables
    {
        #region filtrace
        public static string textFsch99 = "";
        public static string textFsch99Modif = "";
        public static string textFltrMode = "";
        public static bool modeIsOn = false;
        public static bool modeIsOff = false;
        public static bool modeIsAuto = false;
        #endregion filtrace

        #region ohrev
        public static bool heatModeIsOn = false;
        public static bool heatModeIsOff = false;
        public static bool heatModeIsAuto = false;
        public static bool heatCoolIsHeat = false;
        public static bool heatCoolIsCool = false;
        public static string heatTemp = "";
        public static string heatHyst = "";
        public static string coolTemp = "";
        public static string coolHyst = "";
        public static string frozenTemp = "";
        public static string pumpOvertime = "";
        #endregion ohrev

        // true: stránka při zobrazení načte hodnoty z FOHB; false: po uložení/obnovení se použijí
        // uložené hodnoty
        public static bool refreshPageConfigFltr = true;
        public static bool refreshPageConfigHeat = true;
    }
}
