// Stand-in for the hidden string table, which this repository does not hold. It holds no real
// text: each entry returns its own placeholder, "string" followed by its number.
namespace Resources;

internal static class StringTable
{
    public static string GetString1() => Placeholder(1);
    public static string GetString2() => Placeholder(2);
    public static string GetString3() => Placeholder(3);
    public static string GetString4() => Placeholder(4);
    public static string GetString5() => Placeholder(5);
    public static string GetString6() => Placeholder(6);
    public static string GetString7() => Placeholder(7);
    public static string GetString8() => Placeholder(8);
    public static string GetString9() => Placeholder(9);
    public static string GetString10() => Placeholder(10);
    public static string GetString11() => Placeholder(11);
    public static string GetString12() => Placeholder(12);
    public static string GetString13() => Placeholder(13);
    public static string GetString14() => Placeholder(14);
    public static string GetString15() => Placeholder(15);
    public static string GetString16() => Placeholder(16);
    public static string GetString17() => Placeholder(17);
    public static string GetString18() => Placeholder(18);
    public static string GetString22() => Placeholder(22);
    public static string GetString108() => Placeholder(108);
    public static string GetString109() => Placeholder(109);
    public static string GetString110() => Placeholder(110);
    public static string GetString111() => Placeholder(111);
    public static string GetString321() => Placeholder(321);
    public static string GetString322() => Placeholder(322);
    public static string GetString323() => Placeholder(323);
    public static string GetString334() => Placeholder(334);
    public static string GetString335() => Placeholder(335);
    public static string GetString336() => Placeholder(336);
    public static string GetString337() => Placeholder(337);
    public static string GetString338() => Placeholder(338);
    public static string GetString339() => Placeholder(339);
    public static string GetString340() => Placeholder(340);
    public static string GetString341() => Placeholder(341);
    public static string GetString342() => Placeholder(342);
    public static string GetString343() => Placeholder(343);
    public static string GetString344() => Placeholder(344);
    public static string GetString345() => Placeholder(345);
    public static string GetString346() => Placeholder(346);
    public static string GetString399() => Placeholder(399);
    public static string GetString452() => Placeholder(452);
    public static string GetString453() => Placeholder(453);
    public static string GetString454() => Placeholder(454);
    public static string GetString455() => Placeholder(455);
    public static string GetString456() => Placeholder(456);
    public static string GetString457() => Placeholder(457);
    public static string GetString458() => Placeholder(458);

    private static string Placeholder(int number) => "string" + number;
}
