/*
 * Builds fixed lookup tables when the Transcode type initialises: string-to-string dictionaries
 * and lists of Ppip and CodingElement records. Almost every string in them comes from a
 * StringLookup.StringDecoder.pCjQryxVRs call that takes one int argument. Each argument is a
 * constant expression that C# evaluates at compile time, so at run time the decoder receives only
 * the resulting int. The static fields are initialised in textual order, and each field's decoder
 * calls run once in the order written. No table reads another, so their relative order carries no
 * dependency, and all are public, static and not readonly, so every caller shares the same
 * instances and sees any change made through them.
 */
using System.Collections.Generic;
namespace Elvetia.Selrivo
{
    /// <summary>
    /// The class declares only static fields and no methods, so it works as a shared data holder,
    /// and an instance offers nothing the static fields do not. An exception thrown by any decoder
    /// call or dictionary Add during initialisation surfaces as a TypeInitializationException, and
    /// every later access to a Transcode static member then fails the same way. The class has no
    /// static constructor, so the runtime may run the field initialisers at any point before the
    /// first static field access, not necessarily exactly at it. Code that must catch such a
    /// failure should therefore guard its first touch of any table.
    /// </summary>
    public class Transcode
    {
        /// <summary>
        /// Maps one decoded string to another through a collection initializer, which calls Add
        /// once per pair in the listed order. Add throws ArgumentException when a key equals one
        /// already added and ArgumentNullException when the key is null, so the 18 decoded keys
        /// must be distinct and non-null or the whole type fails to initialise. Values may repeat
        /// or be anything. The default string comparer is ordinal and case-sensitive, so a lookup
        /// matches only an exact character-for-character key. The indexer throws
        /// KeyNotFoundException for an absent key, while TryGetValue returns false and leaves the
        /// out value null.
        /// </summary>
        public static Dictionary<string, string> icpc2Dict =
            new Dictionary<string, string>()
            {
                { StringLookup.StringDecoder.pCjQryxVRs(-900285525 ^ -900324877), StringLookup.StringDecoder.pCjQryxVRs(803530039 ^ 803503957) },
                { StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9760956), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-240344533)) ^ 240371563) },
                {StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225481569), StringLookup.StringDecoder.pCjQryxVRs(694633763 ^ 694672945)},
                {StringLookup.StringDecoder.pCjQryxVRs(-1091421818 ^ -1091394864), StringLookup.StringDecoder.pCjQryxVRs(~-1093253320 ^ 1093215143)},
                {StringLookup.StringDecoder.pCjQryxVRs(-591018054 ^ -591045618), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1841046318)) ^ 1841084560)},
                {StringLookup.StringDecoder.pCjQryxVRs(1675991365 ^ 1675953503), StringLookup.StringDecoder.pCjQryxVRs(361420646 ^ 361384770)},
                {StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434466453), StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583037911)},
                {StringLookup.StringDecoder.pCjQryxVRs(unchecked(-900755606 - 747676643) ^ -1648467503), StringLookup.StringDecoder.pCjQryxVRs(941505831 ^ 941531541)},
                {StringLookup.StringDecoder.pCjQryxVRs(unchecked(-900755606 - 747676643) ^ -1648461975), StringLookup.StringDecoder.pCjQryxVRs(188808394 ^ 977624143 ^ 822426749)},
                {StringLookup.StringDecoder.pCjQryxVRs(1173547779 << 5 ^ -1101136560), StringLookup.StringDecoder.pCjQryxVRs(803530039 ^ 803502093)},
                {StringLookup.StringDecoder.pCjQryxVRs(659688622 ^ 659722712), StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610227770)},
                {StringLookup.StringDecoder.pCjQryxVRs(728804186 ^ 728774392), StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209987827)},
                {StringLookup.StringDecoder.pCjQryxVRs(1908915375 ^ 1908875625), StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706026545)},
                {StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842100516), StringLookup.StringDecoder.pCjQryxVRs(941505831 ^ 941531337)},
                {StringLookup.StringDecoder.pCjQryxVRs(153993771 ^ 153967667), StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494350618)},
                {StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-240344533)) ^ 240370613), StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937292436)},
                {StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879143744), StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910995463)},
                {StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216726056), StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610227376)}
            };

        /// <summary>
        /// Lists Ppip records, each filled by an object initializer that runs the parameterless
        /// constructor and then assigns rowid, icpc2, code and display in the order written. The
        /// field has the same name as its element type. C# resolves that name to the type in type
        /// positions such as List&lt;Ppip&gt; and new Ppip(), and to this list in member access
        /// such as Transcode.Ppip. A List keeps insertion order and accepts repeated values, so
        /// nothing here makes rowid, icpc2 or code unique. Code that searches this list by a field
        /// must decide what to do with several matches, or with none.
        /// </summary>
        public static List<Ppip> Ppip = new List<Ppip>() {
            new Ppip() {
                // Each value is a decoder call whose argument is one int built from constants. An
                // unchecked wrapper matters wherever an addition, subtraction or negation of
                // constants leaves the int range, because C# rejects an overflowing constant
                // expression at compile time. Inside unchecked the result wraps instead, just as
                // int.MaxValue + 1 becomes int.MinValue. This entry's icpc2 argument is written
                // identically to that of a later entry, so both pass the decoder the same int. The
                // final entry in this list sets rowid and icpc2 to literal empty strings and
                // decodes only its code and display.
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578063770),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(994731680 - 1431580360) ^ -436818560),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1353026111 ^ -1352996179),
                display = StringLookup.StringDecoder.pCjQryxVRs(1324350358 ^ 1324311790)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910995797),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538039925),
                code = StringLookup.StringDecoder.pCjQryxVRs(1019589850 ^ 1019554666),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1282639470 - -267817989) ^ -1014787541)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(823031034 ^ 823061248),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1411513333 >> 6 ^ 22027703),
                code = StringLookup.StringDecoder.pCjQryxVRs(188808394 ^ 977624143 ^ 822411401),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615812733)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1222801751 ^ 1222826271),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1914853151 ^ -1914883399),
                code = StringLookup.StringDecoder.pCjQryxVRs(1848780910 ^ 1848805428),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-240344533)) ^ 240385459)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-993928997 ^ -993953687),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538039959),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610233214),
                display = StringLookup.StringDecoder.pCjQryxVRs(814860163 ^ -551539739 ^ -273593162)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578068436),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069927684),
                code = StringLookup.StringDecoder.pCjQryxVRs(-2109449490 ^ -2109408308),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025744000)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1336212506 ^ -1336171884),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-145239573)) ^ 145273933),
                code = StringLookup.StringDecoder.pCjQryxVRs(-217551666 ^ -217526966),
                display = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696809736)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(188808394 ^ 977624143 ^ 822411595),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-900755606 - 747676643) ^ -1648463393),
                code = StringLookup.StringDecoder.pCjQryxVRs(1718053690 ^ 1718078170),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763965662)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583031437),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937291430),
                code = StringLookup.StringDecoder.pCjQryxVRs(694633763 ^ 694675315),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1909248106 >> 1 ^ -954649193)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1503960298 ^ -1503936106),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1548342018 ^ -1548306442),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610232616),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1485578294 ^ -1485603497)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1271115479 ^ -1271073829),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1173267550 ^ 1173241350),
                code = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696810388),
                display = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866679664)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~1012589789 ^ -1012549476),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(994731680 - 1431580360) ^ -436818560),
                code = StringLookup.StringDecoder.pCjQryxVRs(595786591 ^ 309568848 ^ 837942751),
                display = StringLookup.StringDecoder.pCjQryxVRs(1512169757 ^ 1512129217)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49462183),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1038151040 ^ -1038120568),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910980825),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1417107869 ^ -1417149827)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546691180),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-781497138 - -1549185147) ^ 767649553),
                code = StringLookup.StringDecoder.pCjQryxVRs(251562935 ^ 251539229),
                display = StringLookup.StringDecoder.pCjQryxVRs(459045476 ^ 459071186)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842094402),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~148344583 ^ -148309330),
                code = StringLookup.StringDecoder.pCjQryxVRs(-460626793 ^ -460603121),
                display = StringLookup.StringDecoder.pCjQryxVRs(361420646 ^ 361394882)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1503960298 ^ -1503935154),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1324350358 ^ 1324312288),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1364799600 ^ -1364825606),
                display = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9425574)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~1945337987 ^ -1945314836),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-486754915 ^ -486790933),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538039169),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1364799600 ^ -1364825794)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1848780910 ^ 1848807078),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1512169757 ^ 1512144135),
                code = StringLookup.StringDecoder.pCjQryxVRs(~-1093253320 ^ 1093213725),
                display = StringLookup.StringDecoder.pCjQryxVRs(728804186 ^ 728763836)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1512169757 ^ 1512130207),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696795684),
                code = StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583023679),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1432857695 ^ -1432816639)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538039037),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1282639470 - -267817989) ^ -1014787929),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-749419304 - -82676586) ^ -666699858),
                display = StringLookup.StringDecoder.pCjQryxVRs(659688622 ^ 659729238)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9428172),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49452529),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842095338),
                display = StringLookup.StringDecoder.pCjQryxVRs(188808394 ^ 977624143 ^ 822413503)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47151924),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82870905),
                code = StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494339996),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538036627)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225485119),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(823031034 ^ 823066284),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538036299),
                display = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866682132)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1718053690 ^ 1718076146),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(1253323500)) ^ -1253357758),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1829780891 ^ -1829803073),
                display = StringLookup.StringDecoder.pCjQryxVRs(622084238 ^ 622127464)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(2132805387 ^ 2132847899),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1566121916 ^ 1566152170),
                code = StringLookup.StringDecoder.pCjQryxVRs(254966603 ^ 1640349666 ^ 1861708813),
                display = StringLookup.StringDecoder.pCjQryxVRs(1332115099 << 1 ^ -1630780026)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1143687037 ^ -1143729503),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(459045476 ^ 459075634),
                code = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009158959),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564176790)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1908915375 ^ 1908872929),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1203764996 ^ 1203729746),
                code = StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9748584),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706021261)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~-976635368 ^ 976678743),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546698914),
                code = StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879130432),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578066446)
            },
            new Ppip() {
                rowid = "",
                icpc2 = "",
                code = StringLookup.StringDecoder.pCjQryxVRs(1718053690 ^ 1718075444),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1417107869 ^ -1417142029)
            }
        };
        /// <summary>
        /// Holds a second Ppip list, built the same way as Ppip but as an independent instance: no
        /// entry refers to the other list, and a change to one does not touch the other. Several
        /// entries share an icpc2 argument with another entry. For example, two neighbouring
        /// entries both use -1671091117 &gt;&gt; 4 ^ -104411605 while their rowid, code and display
        /// arguments differ. Such rows get their icpc2 from the same decoder input, so if equal
        /// inputs yield equal strings, a search that stops at the first icpc2 match reaches only
        /// the earlier row. Every field in this list comes from a decoder call.
        /// </summary>
        public static List<Ppip> PpipPLS = new List<Ppip>()
        {
            new Ppip() {
                // This argument shows the precedence the tables rely on: shift binds tighter than
                // XOR, so a << b ^ c means (a << b) ^ c. For example, 3 << 2 ^ 1 is 12 ^ 1, which
                // is 13. A left shift of an int drops bits moved past bit 31 and never needs
                // unchecked. A right shift of a negative int is arithmetic and keeps the sign, so
                // -16 >> 2 is -4. Chains such as a ^ b ^ c group left to right, though XOR gives
                // the same result under any grouping. The spaces before the commas in this entry
                // are plain whitespace and change nothing.
                rowid = StringLookup.StringDecoder.pCjQryxVRs(16246752 << 6 ^ 1039749912) ,
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49448177),
                code = StringLookup.StringDecoder.pCjQryxVRs(-993928997 ^ -993954831) ,
                display = StringLookup.StringDecoder.pCjQryxVRs(-993928997 ^ -993966233) },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866681686),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1271115479 ^ -1271084417),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842094992),
                display = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216737404)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564176506),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-70275232 ^ -70306504),
                code = StringLookup.StringDecoder.pCjQryxVRs(1222801751 ^ 1222824681),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-476996762)) ^ 477024080)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1019589850 ^ 1019551524),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578062492),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564175302),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1945337987 ^ -1945313556)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(595786591 ^ 309568848 ^ 837939731),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706026489),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1842243621 - -2017407946) ^ 175138699),
                display = StringLookup.StringDecoder.pCjQryxVRs(152836476 ^ 152876358)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1432857695 ^ -1432813615),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1909248106 >> 1 ^ -954659437),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546689142),
                display = StringLookup.StringDecoder.pCjQryxVRs(1735714043 ^ 1735673973)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1203764996 ^ 1203721164),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225481265),
                code = StringLookup.StringDecoder.pCjQryxVRs(1324350358 ^ 1324308300),
                display = StringLookup.StringDecoder.pCjQryxVRs(1173267550 ^ 1173240614)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(222555289 ^ 222511231),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1510137025)) ^ 1510098585),
                code = StringLookup.StringDecoder.pCjQryxVRs(-70275232 ^ -70319208),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706022629)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1936897214 ^ 1936857482),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82875983),
                code = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454748631),
                display = StringLookup.StringDecoder.pCjQryxVRs(728804186 ^ 728761864)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-567551729 ^ -567577449),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~-976635368 ^ 976673573),
                code = StringLookup.StringDecoder.pCjQryxVRs(442303039 ^ 442347413),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-2087227613)) ^ 2087206251)
            },
            new Ppip {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615809137),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1143687037 ^ -1143724479),
                code = StringLookup.StringDecoder.pCjQryxVRs(-486754915 ^ -486794309),
                display = StringLookup.StringDecoder.pCjQryxVRs(153993771 ^ 153971737)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1336212506 ^ -1336169152),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~-976635368 ^ 976674543),
                code = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019453783),
                display = StringLookup.StringDecoder.pCjQryxVRs(694633763 ^ 694676455)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(16246752 << 6 ^ 1039750954),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025745000),
                code = StringLookup.StringDecoder.pCjQryxVRs(-70275232 ^ -70320036),
                display = StringLookup.StringDecoder.pCjQryxVRs(-2109449490 ^ -2109409882)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~-976635368 ^ 976677531),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-145239573)) ^ 145274141),
                code = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454748959),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763964076)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009159901),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209987485),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104399587),
                display = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454749045)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(622084238 ^ 622129380),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009172441),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564182442),
                display = StringLookup.StringDecoder.pCjQryxVRs(1173547779 << 5 ^ -1101148284)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216736160),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1353026111 ^ -1352996159),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82884789),
                display = StringLookup.StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30727768)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546688034),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1112830109 ^ 1112861481),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(1253323500)) ^ -1253343748),
                display = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019461403)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216735754),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1332115099 << 1 ^ -1630768298),
                code = StringLookup.StringDecoder.pCjQryxVRs(1936897214 ^ 1936852362),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-900755606 - 747676643) ^ -1648469305)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1091421818 ^ -1091401728),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069925978),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1945337987 ^ -1945317660),
                display = StringLookup.StringDecoder.pCjQryxVRs(1173547779 << 5 ^ -1101147708)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1829780891 ^ -1829801033),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(604889061 ^ 604848907),
                code = StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434457347),
                display = StringLookup.StringDecoder.pCjQryxVRs(622084238 ^ 622129534)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-749419304 - -82676586) ^ -666705320),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(1253323500)) ^ -1253355338),
                code = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866683468),
                display = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866683480)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-217551666 ^ -217522674),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494351068),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-781497138 - -1549185147) ^ 767643547),
                display = StringLookup.StringDecoder.pCjQryxVRs(2077447129 ^ 2077483271)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1222801751 ^ 1222822817),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1548342018 ^ -1548308088),
                code = StringLookup.StringDecoder.pCjQryxVRs(1880513195 ^ 1880549795),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1510137025)) ^ 1510111927)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1043785823)) ^ 1043749707),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(604889061 ^ 604848787),
                code = StringLookup.StringDecoder.pCjQryxVRs(153993771 ^ 153973005),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1841046318)) ^ 1841074204)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454752197),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-781497138 - -1549185147) ^ 767647807),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025740488),
                display = StringLookup.StringDecoder.pCjQryxVRs(~-976635368 ^ 976680597)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-591018054 ^ -591039384),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1182339823)) ^ 1182371329),
                code = StringLookup.StringDecoder.pCjQryxVRs(1324350358 ^ 1324304498),
                display = StringLookup.StringDecoder.pCjQryxVRs(442303039 ^ 442347983)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019460583),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(659688622 ^ 659722304),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1531228911 + 906240847) ^ -1857527260),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578073318)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1735714043 ^ 1735676089),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1548342018 ^ -1548308464),
                code = StringLookup.StringDecoder.pCjQryxVRs(188808394 ^ 977624143 ^ 822416593),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564181430)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209981739),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1914853151 ^ -1914883057),
                code = StringLookup.StringDecoder.pCjQryxVRs(1675991365 ^ 1675963841),
                display = StringLookup.StringDecoder.pCjQryxVRs(1112830109 ^ 1112851469)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1475736850 ^ 1475690512),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47140356),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1842243621 - -2017407946) ^ 175144625),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1914853151 ^ -1914888767)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(633572082 << 4 ^ 1547180734),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225481863),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(994731680 - 1431580360) ^ -436829592),
                display = StringLookup.StringDecoder.pCjQryxVRs(941505831 ^ 941525147)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-881118677 ^ -881096761),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(738247734 ^ 738220248),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910985013),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1988407946 - 104530794) ^ -2092893178)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009162033),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209988017),
                code = StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494344452),
                display = StringLookup.StringDecoder.pCjQryxVRs(828272875 << 1 ^ 1656510366)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937282094),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-2087227613)) ^ 2087193651),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1076056470 >> 4 ^ -67273724),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-2087227613)) ^ 2087200307)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1076056470 >> 4 ^ -67273300),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1842243621 - -2017407946) ^ 175134539),
                code = StringLookup.StringDecoder.pCjQryxVRs(828272875 << 1 ^ 1656510090),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1909248106 >> 1 ^ -954654557)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937282432),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1675991365 ^ 1675953579),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(843124604 - -149721530) ^ 992810662),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763962030)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578073976),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(254966603 ^ 1640349666 ^ 1861703751),
                code = StringLookup.StringDecoder.pCjQryxVRs(728804186 ^ 728767644),
                display = StringLookup.StringDecoder.pCjQryxVRs(1566121916 ^ 1566156910)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-749419304 - -82676586) ^ -666700348),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(2013402382 ^ 2013432288),
                code = StringLookup.StringDecoder.pCjQryxVRs(1324350358 ^ 1324303318),
                display = StringLookup.StringDecoder.pCjQryxVRs(81038452 ^ 81015864)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(862386346 + 229597404) ^ 1092018526),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47140688),
                code = StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434459149),
                display = StringLookup.StringDecoder.pCjQryxVRs(16246752 << 6 ^ 1039745270)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1880513195 ^ 1880548329),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1512169757 ^ 1512144371),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225489213),
                display = StringLookup.StringDecoder.pCjQryxVRs(-486754915 ^ -486798083)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1985355969 ^ 1985386859),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1472653523 ^ -1472623677),
                code = StringLookup.StringDecoder.pCjQryxVRs(459045476 ^ 459064280),
                display = StringLookup.StringDecoder.pCjQryxVRs(361420646 ^ 361393838)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1143687037 ^ -1143733625),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104411605),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1459838844)) ^ 1459873130),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610234776)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(604889061 ^ 604857775),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104411605),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1485578294 ^ -1485609579),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1702026739 ^ -1701996443)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1336212506 ^ -1336166026),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1503960298 ^ -1503920136),
                code = StringLookup.StringDecoder.pCjQryxVRs(-358063556 ^ -358033250),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1909248106 >> 1 ^ -954651291)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1909248106 >> 1 ^ -954651429),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-209435657 ^ -209395943),
                code = StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9752874),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1043785823)) ^ 1043747697)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1182339823)) ^ 1182382835),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1182339823)) ^ 1182374073),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069936098),
                display = StringLookup.StringDecoder.pCjQryxVRs(-2109449490 ^ -2109410604)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49460977),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49452529),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-165544325 + 729681755) ^ 564180660),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-781497138 - -1549185147) ^ 767644733)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538031693),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(222555289 ^ 222523511),
                code = StringLookup.StringDecoder.pCjQryxVRs(622084238 ^ 622131982),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615814633)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(941505831 ^ 941524735),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225481863),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610234448),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1091421818 ^ -1091403152)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30724818),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069925978),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1829780891 ^ -1829798313),
                display = StringLookup.StringDecoder.pCjQryxVRs(1173547779 << 5 ^ -1101144994)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(197879205 ^ 197908737),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-591018054 ^ -591045804),
                code = StringLookup.StringDecoder.pCjQryxVRs(1112830109 ^ 1112853547),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1503960298 ^ -1503928364)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1019589850 ^ 1019546098),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(595786591 ^ 309568848 ^ 837927649),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225490259),
                display = StringLookup.StringDecoder.pCjQryxVRs(-567551729 ^ -567581623)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~1945337987 ^ -1945320710),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(81038452 ^ 81006746),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1546969556 - -656987788) ^ -890025696),
                display = StringLookup.StringDecoder.pCjQryxVRs(814860163 ^ -551539739 ^ -273591870)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104403167),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1173267550 ^ 1173237256),
                code = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9423142),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1485578294 ^ -1485610549)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696805064),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866693262),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1531228911 + 906240847) ^ -1857525668),
                display = StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583030213)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82884233),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-219082270 - 1359010470) ^ -1578062894),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1671091117 >> 4 ^ -104403843),
                display = StringLookup.StringDecoder.pCjQryxVRs(622084238 ^ 622132810)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069931770),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763955048),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1988407946 - 104530794) ^ -2092895006),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49460683)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9428576),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1475736850 ^ 1475706692),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1988407946 - 104530794) ^ -2092894986),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(862386346 + 229597404) ^ 1092023112)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1403992630 + -793734780) ^ 610230698),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(1253323500)) ^ -1253355014),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1336212506 ^ -1336165152),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1038151040 ^ -1038108480)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209978957),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(~1485578294 ^ -1485618393),
                code = StringLookup.StringDecoder.pCjQryxVRs(728804186 ^ 728765566),
                display = StringLookup.StringDecoder.pCjQryxVRs(274333811 ^ 274382659)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025737416),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-2087227613)) ^ 2087193651),
                code = StringLookup.StringDecoder.pCjQryxVRs(814860163 ^ -551539739 ^ -273591522),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842091844)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879137618),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1842243621 - -2017407946) ^ 175134539),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1076056470 >> 4 ^ -67275438),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763960050)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(16246752 << 6 ^ 1039743000),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696796282),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842085102),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842085106)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(941505831 ^ 941555113),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(1566121916 ^ 1566147410),
                code = StringLookup.StringDecoder.pCjQryxVRs(-358063556 ^ -358047076),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538063247)
            }
        };
        /// <summary>
        /// Holds a Ppip list with exactly two entries, built like Ppip and PpipPLS but sharing no
        /// instance or data with them. The list links to no other table, so any fallback from here
        /// to the larger lists, or the reverse, has to come from the code that reads them. Because
        /// the list is public and not readonly, a caller could add rows at run time, and every
        /// other reader would then see them. Code that indexes into it directly should check Count
        /// rather than assume two entries.
        /// </summary>
        public static List<Ppip> ADIADP = new List<Ppip>() {
            new Ppip() {
                // Both entries take all four fields from decoder calls. Here icpc2 uses a
                // three-term XOR chain, which is evaluated like the two-term ones into a single
                // int before the call. Because XOR is associative and commutative, reordering or
                // regrouping its terms gives the same int, for example 5 ^ 3 ^ 1 = 7 whichever
                // pair is taken first. Changing a single term, however, changes the int that
                // reaches the decoder and so the string it returns.
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025768616) ,
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(182169955 ^ -1075173913 ^ -1255072046) ,
                code = StringLookup.StringDecoder.pCjQryxVRs(197879205 ^ 197875943),
                display = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009180675)
            },
            new Ppip() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019465359),
                icpc2 = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1531228911 + 906240847) ^ -1857528728),
                code = StringLookup.StringDecoder.pCjQryxVRs(-591018054 ^ -591025210),
                display = StringLookup.StringDecoder.pCjQryxVRs(604889061 ^ 604839575)
            }
        };
        /// <summary>
        /// Lists CodingElement records, which set only rowid, code and display and assign no icpc2
        /// member. Elements keep their listed order, so an index stays stable only while nobody
        /// adds, removes or reorders entries, here or at run time through the public list. Two
        /// pairs of entries share a display argument: 1566121916 ^ 1566170316 appears twice, and
        /// unchecked(-(-476996762)) ^ 477013334 appears in the first entry and again in a later
        /// one. Display text therefore cannot single out one row, and a reverse lookup from display
        /// to code must expect more than one hit.
        /// </summary>
        public static List<CodingElement> BilanciSalute = new List<CodingElement>()
        {
            new CodingElement() {
                // Each element is built by an object initializer over CodingElement's
                // parameterless constructor, and its assignments run rowid, then code, then
                // display. If a decoder call throws partway, no half-filled element escapes,
                // because the whole field initialiser fails and the type never finishes
                // initialising. Forms like unchecked(-(-476996762)) negate a negative literal, and
                // -(-5) is 5. The wrapper changes the result only for int.MinValue, whose negation
                // wraps back to int.MinValue. Likewise ~x always equals -x - 1, so ~5 is -6, which
                // is how the ~-prefixed arguments are formed.
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-56901310 ^ -56950540),
                code = StringLookup.StringDecoder.pCjQryxVRs(-418961825 ^ -418912355),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-476996762)) ^ 477013334)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1271115479 ^ -1271098589),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1143687037 ^ -1143702891),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82889231)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-2109449490 ^ -2109433680),
                code = StringLookup.StringDecoder.pCjQryxVRs(182169955 ^ -1075173913 ^ -1255057682),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025769434)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1203764996 ^ 1203715510),
                code = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216715158),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(994731680 - 1431580360) ^ -436800240)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546684912),
                code = StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879124114),
                display = StringLookup.StringDecoder.pCjQryxVRs(1173267550 ^ 1173251908)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-696834200 ^ -696785870),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1076056470 >> 4 ^ -67303040),
                display = StringLookup.StringDecoder.pCjQryxVRs(1848780910 ^ 1848830750)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-2109449490 ^ -2109433532),
                code = StringLookup.StringDecoder.pCjQryxVRs(659688622 ^ 659738392),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-145239573)) ^ 145288661)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(182169955 ^ -1075173913 ^ -1255057538),
                code = StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937303288),
                display = StringLookup.StringDecoder.pCjQryxVRs(758608215 ^ 758625607)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9416858),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1510137025)) ^ 1510086807),
                display = StringLookup.StringDecoder.pCjQryxVRs(-881118677 ^ -881068469)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-900285525 ^ -900301045),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-549219233 + 2000164574) ^ 1450930065),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546682946)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(604889061 ^ 604838673),
                code = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454723323),
                display = StringLookup.StringDecoder.pCjQryxVRs(~1945337987 ^ -1945322232)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(274333811 ^ 274384243),
                code = StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434478321),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1548342018 ^ -1548292386)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-217551666 ^ -217536062),
                code = StringLookup.StringDecoder.pCjQryxVRs(~-1846809639 ^ 1846859574),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1829780891 ^ -1829830273)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-163172087 ^ -20723158 ^ 142949947),
                code = StringLookup.StringDecoder.pCjQryxVRs(1475736850 ^ 1475687938),
                display = StringLookup.StringDecoder.pCjQryxVRs(758608215 ^ 758624845)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47126150),
                code = StringLookup.StringDecoder.pCjQryxVRs(1019589850 ^ 1019574204),
                display = StringLookup.StringDecoder.pCjQryxVRs(1566121916 ^ 1566170316)
            },

                        new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-70275232 ^ -70292912),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49470657),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(843124604 - -149721530) ^ 992830022)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1936897214 ^ 1936880002),
                code = StringLookup.StringDecoder.pCjQryxVRs(1222801751 ^ 1222818529),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1712971421 << 4 ^ -1637689872)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1182339823)) ^ 1182390183),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1538013986 ^ -1538064165),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1521212570 + 1931620510) ^ -842086104)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(814860163 ^ -551539739 ^ -273602254),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1336212506 ^ -1336163956),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(843124604 - -149721530) ^ 992830274)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1700876047 ^ -1745962856 ^ 225496329),
                code = StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434478465),
                display = StringLookup.StringDecoder.pCjQryxVRs(1566121916 ^ 1566170316)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30714782),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1472653523 ^ -1472605029),
                display = StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879124034)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-240344533)) ^ 240359597),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1003179638 ^ -1003194993),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546683108)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910972751),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763942200),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1763924786 ^ -1763942178)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(595786591 ^ 309568848 ^ 837917599),
                code = StringLookup.StringDecoder.pCjQryxVRs(~1012589789 ^ -1012539506),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1271115479 ^ -1271097953)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706016381),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1581511890 >> 5 ^ -49470925),
                display = StringLookup.StringDecoder.pCjQryxVRs(1936897214 ^ 1936881354)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1705999329 ^ -1706016329),
                code = StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494365736),
                display = StringLookup.StringDecoder.pCjQryxVRs(-982375986 >> 5 ^ -30715372)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(222555289 ^ 222505261),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1515145988 ^ -1515163398),
                display = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209969487)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1512169757 ^ 1512121565),
                code = StringLookup.StringDecoder.pCjQryxVRs(-454706321 ^ -454721735),
                display = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216716616)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1173267550 ^ 1173250450),
                code = StringLookup.StringDecoder.pCjQryxVRs(1009131803 ^ 1009181605),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(1531228911 + 906240847) ^ -1857547018)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1510137025)) ^ 1510086937),
                code = StringLookup.StringDecoder.pCjQryxVRs(828272875 << 1 ^ 1656496736),
                display = StringLookup.StringDecoder.pCjQryxVRs(-993928997 ^ -993977573)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-591018054 ^ -591068578),
                code = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47126440),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1432857695 ^ -1432840271)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583047771),
                code = StringLookup.StringDecoder.pCjQryxVRs(738247734 ^ 738197600),
                display = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866670592)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-217551666 ^ -217536206),
                code = StringLookup.StringDecoder.pCjQryxVRs(494382904 ^ 494365588),
                display = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019464537)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(814860163 ^ -551539739 ^ -273601938),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1091421818 ^ -1091372394),
                display = StringLookup.StringDecoder.pCjQryxVRs(-754792982 >> 4 ^ -47124668)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(82839599)) ^ -82890299),
                code = StringLookup.StringDecoder.pCjQryxVRs(1209954143 ^ 1209969743),
                display = StringLookup.StringDecoder.pCjQryxVRs(1866720864 ^ 1866671482)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1353026111 ^ -1353010207),
                code = StringLookup.StringDecoder.pCjQryxVRs(-460626793 ^ -460609919),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-781497138 - -1549185147) ^ 767639401)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1459838844)) ^ 1459853648),
                code = StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9742366),
                display = StringLookup.StringDecoder.pCjQryxVRs(1019589850 ^ 1019574010)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(758608215 ^ 758626159),
                code = StringLookup.StringDecoder.pCjQryxVRs(-1364799600 ^ -1364849418),
                display = StringLookup.StringDecoder.pCjQryxVRs(9401552 ^ 9418656)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-486754915 ^ -486771751),
                code = StringLookup.StringDecoder.pCjQryxVRs(1222801751 ^ 1222819153),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1038151040 ^ -1038100848)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1879174018 ^ 1879125458),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(1253323500)) ^ -1253373630),
                display = StringLookup.StringDecoder.pCjQryxVRs(-1911022795 ^ -1910972587)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9743444),
                code = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1546969556 - -656987788) ^ -890031890),
                display = StringLookup.StringDecoder.pCjQryxVRs(361420646 ^ 361370374)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(1937253118 ^ 1937302678),
                code = StringLookup.StringDecoder.pCjQryxVRs(1985355969 ^ 1985406151),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1282639470 - -267817989) ^ -1014773369)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(2077447129 ^ 2077463981),
                code = StringLookup.StringDecoder.pCjQryxVRs(459045476 ^ 459062182),
                display = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-476996762)) ^ 477013334)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-145239573)) ^ 145287317),
                code = StringLookup.StringDecoder.pCjQryxVRs(254966603 ^ 1640349666 ^ 1861683129),
                display = StringLookup.StringDecoder.pCjQryxVRs(1216699176 ^ 1216714802)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(-1472653523 ^ -1472605791),
                code = StringLookup.StringDecoder.pCjQryxVRs(361420646 ^ 361370624),
                display = StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019464863)
            },
            new CodingElement() {
                rowid = StringLookup.StringDecoder.pCjQryxVRs(197879205 ^ 197894973),
                code = StringLookup.StringDecoder.pCjQryxVRs(-358063556 ^ -358046150),
                display = StringLookup.StringDecoder.pCjQryxVRs(~-1583063468 ^ 1583048123)
            }
        };
        /// <summary>
        /// Maps decoded key strings to decoded values through five Add calls made in the listed
        /// order. Like icpc2Dict, it fails type initialisation on a duplicate or null key.
        /// Dictionary does not promise any enumeration order, so code that shows these pairs in a
        /// fixed order should sort them or keep its own sequence rather than rely on insertion
        /// order. Lookups are exact and case-sensitive under the default string comparer. The
        /// indexer throws KeyNotFoundException for an absent key, while TryGetValue returns false,
        /// so input from outside the program is better checked with TryGetValue.
        /// </summary>
        public static Dictionary<string, string> ViaDiSomministrazione = new Dictionary<string, string>() {
            { StringLookup.StringDecoder.pCjQryxVRs(1019416559 ^ 1019440927), StringLookup.StringDecoder.pCjQryxVRs(1411513333 >> 6 ^ 22036811)},
            { StringLookup.StringDecoder.pCjQryxVRs(~1485578294 ^ -1485629175), StringLookup.StringDecoder.pCjQryxVRs(-1271115479 ^ -1271097375)},
            { StringLookup.StringDecoder.pCjQryxVRs(311247130 >> 5 ^ 9743596), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615835785)},
            { StringLookup.StringDecoder.pCjQryxVRs(-1143687037 ^ -1143701895), StringLookup.StringDecoder.pCjQryxVRs(-1332478359 << 3 ^ -2069941174)},
            { StringLookup.StringDecoder.pCjQryxVRs(659688622 ^ 659737520), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-749419304 - -82676586) ^ -666724498)}
        };
        /// <summary>
        /// Holds seven pairs built the same way as ViaDiSomministrazione. The two dictionaries are
        /// separate instances, so a key string may exist in one and not the other, or map to
        /// different values in each, and every lookup must target the intended dictionary. This is
        /// the last field initialiser, so its decoder calls run after every other table here has
        /// been built. A failure here still blocks access to all earlier tables, because type
        /// initialisation succeeds or fails as a whole.
        /// </summary>
        public static Dictionary<string, string> SitoDiInoculo = new Dictionary<string, string>() {
            {StringLookup.StringDecoder.pCjQryxVRs(-209435657 ^ -209419107), StringLookup.StringDecoder.pCjQryxVRs(-1829780891 ^ -1829829353)},
            { StringLookup.StringDecoder.pCjQryxVRs(1434494183 ^ 1434477439), StringLookup.StringDecoder.pCjQryxVRs(442303039 ^ 442353055)},
            { StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-1459838844)) ^ 1459853502), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(615788133)) ^ -615836079)},
            { StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-240344533)) ^ 240358855), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-363067007 - -1388786733) ^ 1025766836)},
            { StringLookup.StringDecoder.pCjQryxVRs(unchecked(-549219233 + 2000164574) ^ 1450926849), StringLookup.StringDecoder.pCjQryxVRs(-486754915 ^ -486769191)},
            { StringLookup.StringDecoder.pCjQryxVRs(~-1846809639 ^ 1846860868), StringLookup.StringDecoder.pCjQryxVRs(unchecked(-1546969556 - -656987788) ^ -890028846)},
            { StringLookup.StringDecoder.pCjQryxVRs(unchecked(-(-546667764)) ^ 546683882), StringLookup.StringDecoder.pCjQryxVRs(-1432857695 ^ -1432839409)}
        };
    }
}
