/*
 * Stand-in for the obfuscator's hidden string table bs.ck of this assembly. The texts are hidden
 * and are not restored here: each member gives a placeholder that names it.
 */
namespace bs
{
    internal static class ck
    {
        internal static string BQ() => "ck.BQ";
        internal static string Bq() => "ck.Bq";
        internal static string bG() => "ck.bG";
        internal static string bH() => "ck.bH";
        internal static string bI() => "ck.bI";
        internal static string bJ() => "ck.bJ";
        internal static string bK() => "ck.bK";
        internal static string bL() => "ck.bL";
        internal static string bM() => "ck.bM";
        internal static string bN() => "ck.bN";
        internal static string bO() => "ck.bO";
        internal static string bP() => "ck.bP";
        internal static string bQ() => "ck.bQ";
        internal static string bR() => "ck.bR";
        internal static string bf() => "ck.bf";
        internal static string bg() => "ck.bg";
        internal static string bh() => "ck.bh";
        internal static string bi() => "ck.bi";
        internal static string bj() => "ck.bj";
        internal static string bk() => "ck.bk";
        internal static string bl() => "ck.bl";
        internal static string bm() => "ck.bm";
        internal static string bn() => "ck.bn";
        internal static string bo() => "ck.bo";
        internal static string bp() => "ck.bp";
        internal static string bq() => "ck.bq";
        internal static string l() => "ck.l";
    }
}
