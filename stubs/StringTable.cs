// Stand-in for the programs' hidden-text table (002 calls `cu`; 006 calls `Get`, `ahu` and
// `DecodeConstString`). The table itself is not part of the suite and is not decoded: every
// method returns "STRING." + id, the form the programs' own placeholders already use.
internal static class StringTable
{
    public static string cu(int id) => "STRING." + id;

    public static string Get(int id) => "STRING." + id;

    public static string ahu(int id) => "STRING." + id;

    public static string DecodeConstString(int id) => "STRING." + id;
}
