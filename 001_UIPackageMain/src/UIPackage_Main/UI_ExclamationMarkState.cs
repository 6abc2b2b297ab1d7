namespace UIPackage_Main
{
    /// <summary>
    /// Pages of the exclamation mark's notification controller.
    /// </summary>
    public static class UI_ExclamationMarkState
    {
        public enum State
        {
            Nothing,
            Exclamation,
        }
    }
}
