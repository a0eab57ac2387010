/*
 * Renders a page listing preset newsgroup categories, and also imports groups for chosen
 * categories. Print picks the path: with an import_newsgroups parameter, ImportNewsgroups fetches
 * the groups for the submitted category IDs over RPC, subscribes them and files them under a
 * matching category, then a redirect ends the request. Otherwise the page adds the toolbar and the
 * main template and stores a CategoryList under the "list" key. That element writes one row per
 * category, with its icon from GetIconForCategory, only when its own Print runs.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.web
{
    public class ViewNewsgroupWizard : WebPage
    {
        public ViewNewsgroupWizard()
        {
            SelectedTab = SelectedTabEnum.Newsgroups;
        }

        public override void Print(WebContext ctx)
        {
            Template tpl = ctx.GetTemplate("newsgroup_wizard");
            Title = ctx.GetResource("Newsgroup Wizard", "title");

            InitContentBox(ctx);

            // The import runs before the toolbar and template are added, and the thrown
            // WebRedirect ends Print, so none of the page after this point is built on that path.
            if (ctx.IsParam("import_newsgroups"))
            {
                ImportNewsgroups(ctx);
                throw new WebRedirect("/newsgroups");
            }

            InitToolbar(ctx);
            Add(tpl.Get("Main"));
            // Only the element object is stored here; its rows are produced later, when something
            // calls its Print.
            ctx.Set("list", GetCategoryList(ctx));

            base.Print(ctx);
        }

        private void InitToolbar(WebContext ctx)
        {
            Toolbar.Add("toolbar-newsgroups", ctx.GetResource("Toolbar", "bNewsgroups"), "/newsgroups");
        }

        private WebElement GetCategoryList(WebContext ctx)
        {
            return new CategoryList();
        }

        /// <summary>
        /// Categories not matched below fall through to null, and that null is what CategoryList
        /// sets as the "icon" value.
        /// </summary>
        private static string GetIconForCategory(PresetGroupCategory cat)
        {
            if (cat == PresetGroupCategory.BinaryBooks) return "nw_b_books.gif";
            if (cat == PresetGroupCategory.BinaryEroticImage) return "nw_b_xxximages.gif";
            if (cat == PresetGroupCategory.BinaryEroticVideo) return "nw_b_xxxmovies.gif";
            if (cat == PresetGroupCategory.BinaryGames) return "nw_b_games.gif";
            if (cat == PresetGroupCategory.BinaryGerman) return "nw_b_german.gif";
            if (cat == PresetGroupCategory.BinaryMusic) return "nw_b_music.gif";
            if (cat == PresetGroupCategory.BinarySoftware) return "nw_b_software.gif";
            if (cat == PresetGroupCategory.BinaryVideos) return "nw_b_movies.gif";
            if (cat == PresetGroupCategory.TextBusiness) return "nw_t_economy2.gif";
            if (cat == PresetGroupCategory.TextComputer) return "nw_t_computer2.gif";
            if (cat == PresetGroupCategory.TextCulture) return "nw_t_culture.gif";
            if (cat == PresetGroupCategory.TextGerman) return "nw_t_german.gif";
            if (cat == PresetGroupCategory.TextPolitics) return "nw_t_politics.gif";
            if (cat == PresetGroupCategory.TextRecreation) return "nw_t_recreation.gif";
            if (cat == PresetGroupCategory.TextScience) return "nw_t_science2.gif";
            if (cat == PresetGroupCategory.TextSports) return "nw_t_sports2.gif";
            return null;
        }

        private void ImportNewsgroups(WebContext ctx)
        {
            List<int> catIDs = ctx.GetParamIntList("ID");
            // With nothing selected no RPC call is made, but Print still redirects afterwards.
            if (catIDs.Count == 0) return;
            Map<int, List<ZalraDorGroup>> map;
            // The using block disposes the client before the subscription list is changed, so no
            // connection stays open during the import loop.
            using (RpcClient client = new RpcClient(RpcClient.ServerType.EditAnonymous))
            {
                map = client.GetPresetGroups(catIDs, 10);
            }
            // Walking PresetGroupCategory.All instead of catIDs ignores IDs that match no known
            // category, and a category whose ID was submitted twice is still handled once.
            foreach (PresetGroupCategory cat in PresetGroupCategory.All)
            {
                if (!catIDs.Contains(cat.ID)) continue;
                if (!map.ContainsKey(cat.ID)) continue;
                NewsgroupList.Category catObj = NewsgroupWizardUtil.GetOrCreateCategory(cat);
                // Categories the server returned no entry for, or that yield no category object,
                // are skipped without error.
                if (catObj == null) continue;
                foreach (Newsgroup group in ZalraDorGroup.ToNewsgroup(map[cat.ID]))
                {
                    // The Contains check keeps a group from being subscribed twice, yet the
                    // category assignment below still runs for groups that were already
                    // subscribed.
                    if (!NewsgroupList.Subscribed.Contains(group))
                    {
                        NewsgroupList.Subscribed.Add(group);
                    }
                    NewsgroupList.Subscribed.AddGroupToCategory(catObj, group.Name);
                }
            }
        }

        private class CategoryList : WebElement
        {
            public override void Print(WebContext ctx)
            {
                Template tpl = ctx.GetTemplate("newsgroup_wizard");
                tpl.Get("ListBegin").Print(ctx);
                bool isDeutsch = Settings.IsLanguageGerman;
                WebElement tplItem = tpl.Get("ListItem");
                foreach (PresetGroupCategory cat in PresetGroupCategory.AllBinary)
                {
                    // Outside German language mode the German categories are left out of the list.
                    if (!isDeutsch)
                    {
                        if (cat == PresetGroupCategory.BinaryGerman || cat == PresetGroupCategory.TextGerman) continue;
                    }
                    // Every row prints the same ListItem template, so these values are overwritten
                    // before each print to give that row its own icon, name and id.
                    ctx.Set("icon", GetIconForCategory(cat));
                    ctx.Set("name", ctx.GetResource("Newsgroup Wizard", "top10") + " " + cat.Name);
                    ctx.Set("id", (long)cat.ID);
                    tplItem.Print(ctx);
                }
                tpl.Get("ListEnd").Print(ctx);
            }
        }
    }
}
