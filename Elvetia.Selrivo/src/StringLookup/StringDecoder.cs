namespace StringLookup
{
    /// <summary>
    /// Lookup of the plug-in's hidden strings. The string table itself is not part of this
    /// source: each id yields a placeholder made from the id, so distinct ids stay distinct.
    /// </summary>
    public static class StringDecoder
    {
        public static string pCjQryxVRs(int id)
        {
            return GetString(id);
        }

        public static string Decode(int id)
        {
            return GetString(id);
        }

        public static string GetString(int id)
        {
            return "S" + id;
        }
    }
}
