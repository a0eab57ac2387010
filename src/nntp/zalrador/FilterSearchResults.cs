/*
 * Filters articles and filegroups by newsgroup, dropping items from groups NntpUtil classifies as
 * erotic when that filter setting is on. The setting is read once at construction. Each
 * newsgroup's decision is cached for the instance's lifetime, so later setting changes do not
 * affect an existing instance.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.zalrador {
    public class FilterSearchResults {

        private Map<string, bool> includeNewsgroups = new Map<string, bool>();
        private bool filterErotica;

        public FilterSearchResults() {
            filterErotica = AppConfig.Instance.GetFilterErotic();
        }

        public bool IncludeArticle(Article article) {
            return IncludeNewsgroup(article.Newsgroup);
        }

        public bool IncludeFilegroup(Filegroup thread) {
            return IncludeNewsgroup(thread.Newsgroup);
        }

        /// <summary>
        /// Returns a new list in input order; the input list is left unchanged.
        /// </summary>
        public List<Article> FilterArticles(List<Article> articles) {
            List<Article> list = new List<Article>();
            foreach (Article header in articles) {
                if (IncludeArticle(header)) {
                    list.Add(header);
                }
            }
            return list;
        }

        public List<Filegroup> FilterFilegroups(List<Filegroup> filegroups) {
            List<Filegroup> list = new List<Filegroup>();
            foreach (Filegroup filegroup in filegroups) {
                if (IncludeFilegroup(filegroup)) {
                    list.Add(filegroup);
                }
            }
            return list;
        }

        /// <summary>
        /// A null newsgroup is always included. Otherwise the cached answer is used, or computed
        /// once and stored.
        /// </summary>
        public bool IncludeNewsgroup(string newsgroup) {
            if (newsgroup == null) {
                return true;
            }
            if (includeNewsgroups.ContainsKey(newsgroup)) {
                return includeNewsgroups[newsgroup];
            }
            bool result = true;
            if (filterErotica && NntpUtil.IsEroticNewsgroup(newsgroup)) {
                result = false;
            }
            includeNewsgroups[newsgroup] = result;
            return result;
        }

    }

}
