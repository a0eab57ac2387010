/*
 * Maps text emoticon codes to smiley images loaded from resources, and maps images back to codes.
 * The constructor registers each image's space-separated codes and indexes them by their
 * two-character prefix. FindSmiley scans text for the leftmost position whose prefix has a
 * registered code, and returns that code's image with its offset and length. GetCodeByImage turns
 * an image back into its first listed code. All callers share the single Instance.
 */
using System;
using System.Collections.Generic;
using NntpApp.util;

using Image = System.Drawing.Image;

namespace NntpApp.nntp.chat {

    public class Smiley {

        public static readonly Smiley Instance = new Smiley();

        /// <summary>
        /// Builds the resource name from the number, so 3 loads "smiley_3.gif".
        /// </summary>
        private static Image Img(int num) {
            return ResourceData.Instance.CreateImage("smiley_" + num + ".gif");
        }

        private Image img1 = Img(1);
        private Image img2 = Img(2);
        private Image img3 = Img(3);
        private Image img4 = Img(4);
        private Image img5 = Img(5);
        private Image img6 = Img(6);
        private Image img7 = Img(7);
        private Image img8 = Img(8);
        private Image img9 = Img(9);
        private Image img10 = Img(10);
        private Image img11 = Img(11);
        private Image img12 = Img(12);
        private Image img13 = Img(13);
        private Image img14 = Img(14);
        private Image img15 = Img(15);
        private Image img16 = Img(16);
        private Image img17 = Img(17);
        private Image img18 = Img(18);
        private Image img19 = Img(19);
        private Image img20 = Img(20);

        private List<Image> imgList = new List<Image>();
        private Map<string, List<string>> prefixToList = new Map<string, List<string>>();
        private Map<string, Image> codeToImage = new Map<string, Image>();
        private Map<Image, string> imageToCode = new Map<Image, string>();

        /// <summary>
        /// Codes sharing a prefix are tried in registration order, so ":oops:" is added before ":o"
        /// and ":?:" before ":?" to let the longer code match first.
        /// </summary>
        private Smiley() {
            Add(img1, ":D :-D");
            Add(img2, ":) :-)");
            Add(img3, ":( :-(");
            Add(img11, ":oops:");
            Add(img4, ":o");
            Add(img5, ":shock:");
            Add(img7, "8) 8-)");
            Add(img8, ":lol:");
            Add(img9, ":x :-x");
            Add(img10, ":P :p :q");
            Add(img12, ":cry: ;-( ;(");
            Add(img13, ":evil:");
            Add(img14, ":twisted:");
            Add(img15, ":roll:");
            Add(img16, ":wink: ;-) ;)");
            Add(img17, ":!:");
            Add(img18, ":?:");
            Add(img6, ":? :-?");
            Add(img19, ":idea:");
            Add(img20, ":arrow:");

            imgList = new List<Image>(new Image[] { img1, img2, img3, img4, img5, img6, img7, img8, img9, img10, img11, img12, img13, img14, img15, img16, img17, img18, img19, img20 });
        }

        /// <summary>
        /// Returns a copy so callers cannot reorder or alter the shared list, which is ordered by
        /// image number rather than registration order.
        /// </summary>
        public List<Image> GetImages() {
            return new List<Image>(imgList);
        }

        /// <summary>
        /// A code registered again overwrites its earlier image. Only the first code of each image
        /// becomes the reverse mapping, so img1 maps back to ":D".
        /// </summary>
        private void Add(Image img, string codes) {
            foreach (string code in codes.Split(' ')) {
                codeToImage[code] = img;

                if (code.Length >= 2) {
                    string prefix = code.Substring(0, 2);

                    List<string> list = prefixToList[prefix];
                    // The code treats a null lookup result as a prefix with no list yet.
                    if (list == null) { prefixToList[prefix] = list = new List<string>(); }
                    list.Add(code);
                }
                if (!imageToCode.ContainsKey(img)) { imageToCode[img] = code; }
            }
        }

        public string GetCodeByImage(Image image) {
            if (image == null) {
                return null;
            }

            return imageToCode[image];
        }

        /// <summary>
        /// Returns the first matching code at the leftmost position. When nothing matches, the
        /// result is null and off and len stay 0.
        /// </summary>
        public Image FindSmiley(string text, out int off, out int len) {
            off = len = 0;
            if (text == null) {
                return null;
            }

            // The loop stops one character short of the end because every prefix is two characters
            // long.
            for (int i = 0; i < text.Length - 1; i++) {
                string prefix = text.Substring(i, 2);

                List<string> list = prefixToList[prefix];
                if (list == null) {
                    continue;
                }

                foreach (string code in list) {
                    if (Matches(text, i, code)) {
                        off = i;
                        len = GetLength(text, i, code);
                        return codeToImage[code];
                    }
                }
            }

            return null;
        }

        private static bool Matches(string text, int idx, string code) {
            return text.Substring(idx).StartsWith(code);
        }

        /// <summary>
        /// For codes ending in a parenthesis, repeats of that character right after the match are
        /// added to the length, so ":)))" matched by ":)" gives a length of 4.
        /// </summary>
        private static int GetLength(string text, int idx, string code) {

            int len = code.Length;

            if (code.EndsWith(")") || code.EndsWith("(")) {
                char brace = code[code.Length - 1];
                idx += len;

                while (idx < text.Length && text[idx] == brace) {
                    len++;
                    idx++;
                }
            }

            return len;
        }
    }
}
