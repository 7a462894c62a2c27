/*
 * Builds one fixed, ordered table of country entries and translates between the names and codes it
 * holds. Each entry pairs two strings; in most of them a text from LocalizedStrings comes first
 * and a ConnectionDefaults value second. The static constructor fills the single list once, the
 * first time the class is used, and AllCountries hands that list to callers. CodeForName and
 * NameForCode both walk the list from its start, compare by upper-casing both sides, and return
 * the other field of the first entry that matches. Neither lookup reports failure: null, empty or
 * unmatched input yields string.Empty.
 */
namespace App.RemoteConnections {
    /// <summary>
    /// The class is static, so there are no instances. All state lives in the one static field, and
    /// every caller in the process shares it.
    /// </summary>
    public static class CountryCatalog {
        /// <summary>
        /// The field is readonly, so the reference cannot be replaced after the static constructor
        /// assigns it, though the list itself still accepts Add. It holds all 247 entries in
        /// insertion order, and that order is also the order in which both lookups search.
        /// </summary>
        private static readonly ItemList<CountryInfo> countries;
        /// <summary>
        /// The runtime runs this static constructor once, before the first use of any member, and
        /// makes other threads wait until it finishes. Every LocalizedStrings call happens here, so
        /// each entry keeps the text returned at that moment and it is never fetched again. If any
        /// call throws, the type fails to initialize, and later uses of the class throw
        /// TypeInitializationException.
        /// </summary>
        static CountryCatalog() {
            // The list starts empty, so the order of the Add calls below becomes the index order.
            // Index 0 is the entry on the next line, and the last index is the final Add.
            countries = new ItemList<CountryInfo>();
            // This first entry is built unlike the rest: an empty string comes first and a
            // localized text second. Both lookups return early on empty input, so its empty field
            // can never be matched. A lookup that matches its non-empty field returns the empty
            // one, which gives the caller the same string.Empty as no match at all.
            countries.Add(new CountryInfo(string.Empty, LocalizedStrings.GetString(67329)));
            // This entry and the four after it (United States, Germany, Netherlands, Canada,
            // United Kingdom) sit ahead of the alphabetical run and do not appear again inside it.
            // Any of these five is found within the first six comparisons of a scan.
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67348), ConnectionDefaults.CountryUnitedStates));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25714), ConnectionDefaults.CountryGermany));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25754), ConnectionDefaults.CountryNetherlands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67353), ConnectionDefaults.CountryCanada));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(26111), ConnectionDefaults.CountryUnitedKingdom));
            // From here to the end, the entries follow the alphabetical order of their
            // ConnectionDefaults constant names, Afghanistan through Zimbabwe. A new country added
            // at its alphabetical place keeps that order. A second entry with the same upper-cased
            // name or code is never returned by the lookups, because an earlier entry matches
            // first.
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67358), ConnectionDefaults.CountryAfghanistan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67363), ConnectionDefaults.CountryAlandIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67368), ConnectionDefaults.CountryAlbania));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67373), ConnectionDefaults.CountryAlgeria));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67378), ConnectionDefaults.CountryAmericanSamoa));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67383), ConnectionDefaults.CountryAndorra));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67388), ConnectionDefaults.CountryAngola));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67393), ConnectionDefaults.CountryAnguilla));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67398), ConnectionDefaults.CountryAntarctica));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67403), ConnectionDefaults.CountryAntiguaAndBarbuda));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67408), ConnectionDefaults.CountryArgentina));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67413), ConnectionDefaults.CountryArmenia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67418), ConnectionDefaults.CountryAruba));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67423), ConnectionDefaults.CountryAustralia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67428), ConnectionDefaults.CountryAustria));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67433), ConnectionDefaults.CountryAzerbaijan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67438), ConnectionDefaults.CountryBahamas));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67443), ConnectionDefaults.CountryBahrain));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67448), ConnectionDefaults.CountryBangladesh));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67453), ConnectionDefaults.CountryBarbados));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67458), ConnectionDefaults.CountryBelarus));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67463), ConnectionDefaults.CountryBelgium));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67468), ConnectionDefaults.CountryBelize));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67473), ConnectionDefaults.CountryBenin));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67478), ConnectionDefaults.CountryBermuda));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67483), ConnectionDefaults.CountryBhutan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67488), ConnectionDefaults.CountryBolivia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67493), ConnectionDefaults.CountryBosniaAndHerzegovina));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67498), ConnectionDefaults.CountryBotswana));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67503), ConnectionDefaults.CountryBouvetIsland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67508), ConnectionDefaults.CountryBrazil));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67513), ConnectionDefaults.CountryBritishIndianOceanTerritory));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67518), ConnectionDefaults.CountryBruneiDarussalam));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67523), ConnectionDefaults.CountryBulgaria));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67528), ConnectionDefaults.CountryBurkinaFaso));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67533), ConnectionDefaults.CountryBurundi));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67538), ConnectionDefaults.CountryCambodia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67543), ConnectionDefaults.CountryCameroon));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67548), ConnectionDefaults.CountryCapeVerde));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67553), ConnectionDefaults.CountryCaymanIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67558), ConnectionDefaults.CountryCentralAfricanRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67563), ConnectionDefaults.CountryChad));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67568), ConnectionDefaults.CountryChile));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67573), ConnectionDefaults.CountryChina));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67578), ConnectionDefaults.CountryChristmasIsland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67583), ConnectionDefaults.CountryCocoskeelingIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67588), ConnectionDefaults.CountryColombia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67593), ConnectionDefaults.CountryComoros));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67598), ConnectionDefaults.CountryCongo));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67603), ConnectionDefaults.CountryCongoRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67608), ConnectionDefaults.CountryCookIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67613), ConnectionDefaults.CountryCosta_Rica));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67618), ConnectionDefaults.CountryCoteIvoire));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67623), ConnectionDefaults.CountryCroatia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67628), ConnectionDefaults.CountryCuba));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67633), ConnectionDefaults.CountryCyprus));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67638), ConnectionDefaults.CountryCzechRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67643), ConnectionDefaults.CountryDenmark));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67648), ConnectionDefaults.CountryDjibouti));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67653), ConnectionDefaults.CountryDominica));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67658), ConnectionDefaults.CountryDominicanRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67663), ConnectionDefaults.CountryEcuador));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67668), ConnectionDefaults.CountryEgypt));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25774), ConnectionDefaults.CountryElSalvador));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67673), ConnectionDefaults.CountryEquatorialGuinea));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67678), ConnectionDefaults.CountryEritrea));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67683), ConnectionDefaults.CountryEstonia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67688), ConnectionDefaults.CountryEthiopia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67693), ConnectionDefaults.CountryFalklandIslandsMalvinas));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67698), ConnectionDefaults.CountryFaroeIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67703), ConnectionDefaults.CountryFiji));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67708), ConnectionDefaults.CountryFinland));
            // France sits in its alphabetical place between Finland and French Guiana, not with
            // the group at the front. Moving an entry therefore changes its index and how soon a
            // scan reaches it, but not what the lookups return, as long as no duplicate is
            // introduced.
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25724), ConnectionDefaults.CountryFrance));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67713), ConnectionDefaults.CountryFrenchGuiana));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67718), ConnectionDefaults.CountryFrenchPolynesia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67723), ConnectionDefaults.CountryFrenchSouthernTerritories));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67728), ConnectionDefaults.CountryGabon));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67733), ConnectionDefaults.CountryGambia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67738), ConnectionDefaults.CountryGeorgia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67743), ConnectionDefaults.CountryGhana));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67748), ConnectionDefaults.CountryGibraltar));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67753), ConnectionDefaults.CountryGreece));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67758), ConnectionDefaults.CountryGreenland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67763), ConnectionDefaults.CountryGrenada));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67768), ConnectionDefaults.CountryGuadeloupe));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67773), ConnectionDefaults.CountryGuam));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67778), ConnectionDefaults.CountryGuatemala));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67783), ConnectionDefaults.CountryGuernsey));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67788), ConnectionDefaults.CountryGuinea));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67793), ConnectionDefaults.CountryGuineaBissau));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67798), ConnectionDefaults.CountryGuyana));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67803), ConnectionDefaults.CountryHaiti));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67808), ConnectionDefaults.CountryHeardIslandAndMcdonaldIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67813), ConnectionDefaults.CountryHonduras));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67818), ConnectionDefaults.CountryHongKong));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25739), ConnectionDefaults.CountryHungary));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67823), ConnectionDefaults.CountryIceland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67828), ConnectionDefaults.CountryIndia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(6770), ConnectionDefaults.CountryIndonesia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67833), ConnectionDefaults.CountryIranIslamicRepublicOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67838), ConnectionDefaults.CountryIraq));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67843), ConnectionDefaults.CountryIreland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67848), ConnectionDefaults.CountryIsleOfMan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67853), ConnectionDefaults.CountryIsrael));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25744), ConnectionDefaults.CountryItaly));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67858), ConnectionDefaults.CountryJamaica));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67863), ConnectionDefaults.CountryJapan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67868), ConnectionDefaults.CountryJersey));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67873), ConnectionDefaults.CountryJordan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67878), ConnectionDefaults.CountryKazakhstan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67883), ConnectionDefaults.CountryKenya));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67888), ConnectionDefaults.CountryKiribati));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67893), ConnectionDefaults.CountryKoreaDemocraticPeopleRepublicOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67898), ConnectionDefaults.CountryKoreaRepublicOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67903), ConnectionDefaults.CountryKuwait));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67908), ConnectionDefaults.CountryKyrgyzstan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67913), ConnectionDefaults.CountryLaoPeopleDemocraticRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67918), ConnectionDefaults.CountryLatvia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67923), ConnectionDefaults.CountryLebanon));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67928), ConnectionDefaults.CountryLesotho));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67933), ConnectionDefaults.CountryLiberia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67938), ConnectionDefaults.CountryLibyanArabJamahiriya));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67943), ConnectionDefaults.CountryLiechtenstein));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67948), ConnectionDefaults.CountryLithuania));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67953), ConnectionDefaults.CountryLuxembourg));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67958), ConnectionDefaults.CountryMacao));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67963), ConnectionDefaults.CountryMacedoniaTheFormerYugoslavRepublicOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67968), ConnectionDefaults.CountryMadagascar));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67973), ConnectionDefaults.CountryMalawi));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67978), ConnectionDefaults.CountryMalaysia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67983), ConnectionDefaults.CountryMaldives));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67988), ConnectionDefaults.CountryMali));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67993), ConnectionDefaults.CountryMalta));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(67998), ConnectionDefaults.CountryMarshallIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68003), ConnectionDefaults.CountryMartinique));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68008), ConnectionDefaults.CountryMauritania));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68013), ConnectionDefaults.CountryMauritius));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68018), ConnectionDefaults.CountryMayotte));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68023), ConnectionDefaults.CountryMexico));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68028), ConnectionDefaults.CountryMicronesiaFederatedStatesOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68033), ConnectionDefaults.CountryMoldova));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68038), ConnectionDefaults.CountryMonaco));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68043), ConnectionDefaults.CountryMongolia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68048), ConnectionDefaults.CountryMontenegro));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68053), ConnectionDefaults.CountryMontserrat));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68058), ConnectionDefaults.CountryMorocco));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68063), ConnectionDefaults.CountryMozambique));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68068), ConnectionDefaults.CountryMyanmar));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68073), ConnectionDefaults.CountryNamibia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68078), ConnectionDefaults.CountryNauru));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68083), ConnectionDefaults.CountryNepal));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68088), ConnectionDefaults.CountryNetherlandsAntilles));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68093), ConnectionDefaults.CountryNewCaledonia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68098), ConnectionDefaults.CountryNewZealand));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68103), ConnectionDefaults.CountryNicaragua));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68108), ConnectionDefaults.CountryNiger));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68113), ConnectionDefaults.CountryNigeria));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68118), ConnectionDefaults.CountryNiue));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68123), ConnectionDefaults.CountryNorfolkIsland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68128), ConnectionDefaults.CountryNorthernMarianaIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68133), ConnectionDefaults.CountryNorway));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68138), ConnectionDefaults.CountryOman));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68143), ConnectionDefaults.CountryPakistan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68148), ConnectionDefaults.CountryPalau));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68153), ConnectionDefaults.CountryPalestinianTerritoryOccupied));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68158), ConnectionDefaults.CountryPanama));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68163), ConnectionDefaults.CountryPapuaNewGuinea));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68168), ConnectionDefaults.CountryParaguay));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68173), ConnectionDefaults.CountryPeru));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68178), ConnectionDefaults.CountryPhilippines));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68183), ConnectionDefaults.CountryPitcairn));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25759), ConnectionDefaults.CountryPoland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25764), ConnectionDefaults.CountryPortugal));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68188), ConnectionDefaults.CountryPuertoRico));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68193), ConnectionDefaults.CountryQatar));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68198), ConnectionDefaults.CountryReunion));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68203), ConnectionDefaults.CountryRomania));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25769), ConnectionDefaults.CountryRussia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68208), ConnectionDefaults.CountryRwanda));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68213), ConnectionDefaults.CountrySaintBarthelemy));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68218), ConnectionDefaults.CountrySaintHelena));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68223), ConnectionDefaults.CountrySaintKittsAndNevis));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68228), ConnectionDefaults.CountrySaintLucia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68233), ConnectionDefaults.CountrySaintMartin));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68238), ConnectionDefaults.CountrySaintPierreAndMiquelon));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68243), ConnectionDefaults.CountrySaintVincentAndTheGrenadines));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68248), ConnectionDefaults.CountrySamoa));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68253), ConnectionDefaults.CountrySanMarino));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68258), ConnectionDefaults.CountrySaoTomeAndPrincipe));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68263), ConnectionDefaults.CountrySaudiArabia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68268), ConnectionDefaults.CountrySenegal));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68273), ConnectionDefaults.CountrySerbia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68278), ConnectionDefaults.CountrySeychelles));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68283), ConnectionDefaults.CountrySierraLeone));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68288), ConnectionDefaults.CountrySingapore));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68293), ConnectionDefaults.CountrySlovakia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68298), ConnectionDefaults.CountrySlovenia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68303), ConnectionDefaults.CountrySolomonIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68308), ConnectionDefaults.CountrySomalia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68313), ConnectionDefaults.CountrySouthAfrica));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68318), ConnectionDefaults.CountrySouthGeorgiaAndTheSouthSandwichIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25719), ConnectionDefaults.CountrySpain));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68323), ConnectionDefaults.CountrySriLanka));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68328), ConnectionDefaults.CountrySudan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68333), ConnectionDefaults.CountrySuriname));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68338), ConnectionDefaults.CountrySvalbardAndJanMayen));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68343), ConnectionDefaults.CountrySwaziland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68348), ConnectionDefaults.CountrySweden));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68353), ConnectionDefaults.CountrySwitzerland));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68358), ConnectionDefaults.CountrySyrianArabRepublic));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68363), ConnectionDefaults.CountryTaiwan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68368), ConnectionDefaults.CountryTajikistan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68373), ConnectionDefaults.CountryTanzaniaUnitedRepublicOf));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68378), ConnectionDefaults.CountryThailand));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68383), ConnectionDefaults.CountryTimorLeste));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68388), ConnectionDefaults.CountryTogo));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68393), ConnectionDefaults.CountryTokelau));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68398), ConnectionDefaults.CountryTonga));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68403), ConnectionDefaults.CountryTrinidadAndTobago));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68408), ConnectionDefaults.CountryTunisia));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(25779), ConnectionDefaults.CountryTurkey));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68413), ConnectionDefaults.CountryTurkmenistan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68418), ConnectionDefaults.CountryTurksAndCaicosIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68423), ConnectionDefaults.CountryTuvalu));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68428), ConnectionDefaults.CountryUganda));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68433), ConnectionDefaults.CountryUkraine));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68438), ConnectionDefaults.CountryUnitedArabEmirates));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68443), ConnectionDefaults.CountryUnitedStatesMinorOutlyingIslands));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68448), ConnectionDefaults.CountryUruguay));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68453), ConnectionDefaults.CountryUzbekistan));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68458), ConnectionDefaults.CountryVanuatu));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68463), ConnectionDefaults.CountryVaticanCityState));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68468), ConnectionDefaults.CountryVenezuela));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68473), ConnectionDefaults.CountryVietNam));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68478), ConnectionDefaults.CountryVirginIslandsBritish));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68483), ConnectionDefaults.CountryVirginIslandsUs));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68488), ConnectionDefaults.CountryWallisAndFutuna));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68493), ConnectionDefaults.CountryWesternSahara));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68498), ConnectionDefaults.CountryYemen));
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68503), ConnectionDefaults.CountryZambia));
            // This is the 247th and last entry. A lookup whose input matches nothing compares
            // against every entry down to this one before it returns string.Empty.
            countries.Add(new CountryInfo(LocalizedStrings.GetString(68508), ConnectionDefaults.CountryZimbabwe));
        }
        /// <summary>
        /// The property returns the static field directly, so every call gives back the list the
        /// static constructor built, in the same order. Touching this property, or either lookup,
        /// is what first triggers that constructor.
        /// </summary>
        public static ItemList<CountryInfo> AllCountries {
            get {
                // No filtering or sorting is applied here. Callers that list the entries see index
                // 0, with its empty first field, before all the others.
                return countries;
            }
        }
        
        /// <summary>
        /// Returns the CountryCode of the first entry whose CountryName equals name, ignoring case
        /// by upper-casing both sides. For example, input "ab" against a CountryName of "AB"
        /// becomes "AB" == "AB", so that entry's CountryCode is returned. Otherwise the result is
        /// string.Empty.
        /// </summary>
        public static string CodeForName(string name) {
            // Null and "" return at once, before any scan, which also keeps name.ToUpper from
            // running on null. Whitespace such as "  " is not caught by IsNullOrEmpty. It goes
            // through the full scan and returns string.Empty unless some entry's upper-cased name
            // is that same whitespace.
            if (string.IsNullOrEmpty(name)) {
                return string.Empty;
            }
            // The scan goes through AllCountries, which yields the same list as the field, and
            // checks entries in index order. Cost grows with the position of the match, up to 247
            // comparisons when nothing matches.
            foreach(CountryInfo country in AllCountries) {
                // ToUpper follows the current culture's casing rules, so which inputs match can
                // depend on the thread culture. Under Turkish rules, for example, "i" upper-cases
                // to a dotted capital I, not "I". After upper-casing, == compares ordinally, so
                // accents are not folded: "é" and "e" stay different.
                if (country.CountryName.ToUpper() == name.ToUpper()) {
                    // The method returns on the first hit, and later entries are never examined.
                    // The code is returned as stored, not upper-cased, even though the match
                    // itself was made on upper-cased text.
                    return country.CountryCode;
                }
            }
            // string.Empty here means no entry matched. Callers cannot tell it apart from the
            // empty-input result above, or from a matched entry whose CountryCode is itself empty.
            return string.Empty;
        }
        
        /// <summary>
        /// This mirrors CodeForName: it returns the CountryName of the first entry whose
        /// CountryCode equals code, ignoring case through ToUpper. For example, input "x1" against
        /// a stored code "X1" becomes "X1" == "X1" and returns that entry's name.
        /// </summary>
        public static string NameForCode(string code) {
            // Null or "" return string.Empty without scanning. As a result, any entry whose
            // CountryCode is empty can never be found by this method.
            if (string.IsNullOrEmpty(code)) {
                return string.Empty;
            }
            // The scan runs in index order, exactly as in CodeForName. If two entries share a code
            // that differs only in case, the earlier one is returned.
            foreach(CountryInfo country in AllCountries) {
                // Codes given in lower or mixed case still match, because both sides are
                // upper-cased. The same culture rules apply here as in CodeForName, so a code
                // containing "i" can compare differently under a culture with special casing for
                // that letter.
                if (country.CountryCode.ToUpper() == code.ToUpper()) {
                    // The returned name is the text LocalizedStrings gave when the static
                    // constructor ran. It is not refreshed on each call.
                    return country.CountryName;
                }
            }
            // No entry has this code. Callers that need to know whether a code is listed can only
            // check for an empty result, and that cannot separate an unknown code from blank
            // input.
            return string.Empty;
        }
    }
}
