namespace Resources
{
    /// <summary>
    /// Hidden message texts of this plug-in. The texts are not part of this source: each member
    /// yields its own name as a placeholder.
    /// </summary>
    public static class AcnSelrivo
    {
        public static string a9188166DE2AD4FEF9AFFB19C97AF4152 => nameof(a9188166DE2AD4FEF9AFFB19C97AF4152);
        public static string c447D97C6E9F947B6807D867AFA5C15B3 => nameof(c447D97C6E9F947B6807D867AFA5C15B3);
        public static string c55A8204256BC34E6DA8DAB48AB68752D => nameof(c55A8204256BC34E6DA8DAB48AB68752D);
        public static string c68ED942137C74140AA85F97DC7B07272 => nameof(c68ED942137C74140AA85F97DC7B07272);
        public static string c8E2E9EC44C2F46A2B768EE9006EEB4F9 => nameof(c8E2E9EC44C2F46A2B768EE9006EEB4F9);
        public static string ca48Ca65546014E75BE898A72FC23624C => nameof(ca48Ca65546014E75BE898A72FC23624C);
    }
}
