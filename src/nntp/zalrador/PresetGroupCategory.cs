/*
 * Defines the fixed set of newsgroup categories, each an ID plus a localized name looked up as
 * "cat_" followed by the ID (ID 14 gives "cat_14"). The categories are static instances. All,
 * AllBinary and AllText group them in their own orders. The two filter-list builders walk
 * AllBinary, so their results follow that order.
 */
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
    public class PresetGroupCategory {

        /// <summary>
        /// Must be declared above the category fields. Static fields initialize in textual order
        /// and each constructor uses resources, so placing it later would leave it null while the
        /// categories are built.
        /// </summary>
        public static XResource resources = new XResource("Newsgroup Wizard Category");

        public static PresetGroupCategory BinaryGerman = new PresetGroupCategory(10);
        public static PresetGroupCategory BinaryEroticVideo = new PresetGroupCategory(11);
        public static PresetGroupCategory BinaryEroticImage = new PresetGroupCategory(12);
        public static PresetGroupCategory BinaryMusic = new PresetGroupCategory(14);
        public static PresetGroupCategory BinaryVideos = new PresetGroupCategory(15);
        public static PresetGroupCategory BinarySoftware = new PresetGroupCategory(16);
        public static PresetGroupCategory BinaryGames = new PresetGroupCategory(17);
        public static PresetGroupCategory BinaryBooks = new PresetGroupCategory(18);
        public static PresetGroupCategory TextGerman = new PresetGroupCategory(40);
        public static PresetGroupCategory TextComputer = new PresetGroupCategory(41);
        public static PresetGroupCategory TextRecreation = new PresetGroupCategory(42);
        public static PresetGroupCategory TextCulture = new PresetGroupCategory(43);
        public static PresetGroupCategory TextPolitics = new PresetGroupCategory(44);
        public static PresetGroupCategory TextSports = new PresetGroupCategory(45);
        public static PresetGroupCategory TextBusiness = new PresetGroupCategory(46);
        public static PresetGroupCategory TextScience = new PresetGroupCategory(47);

        /// <summary>
        /// Must come after the category fields, or the arrays would hold nulls. All has 16 entries
        /// (8 binary, then 8 text); AllBinary and AllText hold 8 each.
        /// </summary>
        public static PresetGroupCategory[] All = 
            new PresetGroupCategory[] {BinaryGerman, BinaryBooks, BinaryGames, BinaryMusic,
                                       BinarySoftware, BinaryVideos, BinaryEroticImage, BinaryEroticVideo,
                                       TextGerman, TextComputer, TextRecreation, TextCulture, TextPolitics,
                                       TextSports, TextBusiness, TextScience};
        public static PresetGroupCategory[] AllBinary = 
            new PresetGroupCategory[] {BinaryGerman, BinaryBooks, BinaryEroticImage, BinaryEroticVideo, 
                                       BinaryGames, BinaryMusic, BinarySoftware, BinaryVideos};
        public static PresetGroupCategory[] AllText = 
            new PresetGroupCategory[] {TextGerman, TextComputer, TextRecreation, TextCulture, TextPolitics,
                                       TextSports, TextBusiness, TextScience};

        public int ID;
        public string Name;

        /// <summary>
        /// The name is resolved once, from the resources active when the static fields are first
        /// initialized.
        /// </summary>
        public PresetGroupCategory(int id) {
            ID = id;
            Name = GetNameByID(id);
        }

        public override string ToString() {
            return Name;
        }

        public static string GetNameByID(int id) {
            return resources.GetString("cat_" + id);
        }

        /// <summary>
        /// Turns every binary category into a filter, but includes BinaryGerman only when the UI
        /// language is German, giving 7 or 8 entries.
        /// </summary>
        public static List<NewsgroupFilter> GetCategoryFilterList() {
            List<NewsgroupFilter> result = new List<NewsgroupFilter>();
            foreach (PresetGroupCategory cat in AllBinary) {
                if (cat == BinaryGerman && !Settings.IsLanguageGerman) {
                    continue;
                }
                result.Add(new NewsgroupFilterCategory(cat, cat.Name));
            }
            return result;
        }

        /// <summary>
        /// Leaves out German, books and both erotic categories, so exactly 4 remain: games, music,
        /// software and videos, in AllBinary order.
        /// </summary>
        public static List<NewsgroupFilter> GetCategoryFilterListUpload() {
            List<NewsgroupFilter> result = new List<NewsgroupFilter>();
            foreach (PresetGroupCategory cat in AllBinary) {
                if (cat == BinaryGerman || cat == BinaryBooks || cat == BinaryEroticImage || cat == BinaryEroticVideo) {
                    continue;
                }
                result.Add(new NewsgroupFilterCategory(cat, cat.Name));
            }
            return result;
        }

    }

}
