namespace Resources
{
    /// <summary>
    /// Hidden message texts shared by the plug-ins. The texts are not part of this source: each
    /// member yields its own name as a placeholder.
    /// </summary>
    public static class Generale
    {
        public static string c699FF576A0604A3A8B13B1F63BE1A869 => nameof(c699FF576A0604A3A8B13B1F63BE1A869);
        public static string cc94DC972F1FE427388148F1221DB03C5 => nameof(cc94DC972F1FE427388148F1221DB03C5);
    }
}
