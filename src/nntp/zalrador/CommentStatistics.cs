/*
 * Builds per-author rating summaries for a filegroup's comments. The constructor first decides
 * whether image and audio ratings apply, based on the filegroup's thread type. It then tallies
 * each author's rating in three categories: overall, image and audio. Each category's average
 * becomes a score out of ten with a localized label. A field stays null when its category has no
 * usable ratings or when tallying throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
    public class CommentStatistics
    {
        public string Rating = null;
        public string RatingImage = null;
        public string RatingAudio = null;
        public bool ShowRatingImage = true;
        public bool ShowRatingAudio = true;

        static XResource resources = new XResource("Filegroup Comment Form");

        public CommentStatistics(Filegroup filegroup, List<Comment> comments)
        {
            // Only the low ten bits of ThreadType are compared. A null filegroup yields 0, which
            // keeps both flags true. Type 1 hides audio and type 2 hides image.
            int type = ((filegroup == null) ? 0 : filegroup.ThreadType) & 1023;
            if (type == 1)
            {
                ShowRatingAudio = false;
            }
            else if (type == 2)
            {
                ShowRatingImage = false;
            }

            CreateStatistics(comments);
        }

        private void CreateStatistics(List<Comment> comments)
        {
            try
            {
                Map<string, int> ratings = new Map<string, int>();
                Map<string, int> ratings_image = new Map<string, int>();
                Map<string, int> ratings_audio = new Map<string, int>();
                foreach (Comment comment in comments)
                {
                    // Overall ratings accept zero, while image and audio ratings need a positive
                    // value. Entries are stored under the author's name, so each author gives at
                    // most one value per category.
                    if (comment.Rating >= 0)
                    {
                        ratings[comment.Author] = comment.Rating;
                    }
                    if (comment.RatingImage > 0)
                    {
                        ratings_image[comment.Author] = comment.RatingImage;
                    }
                    if (comment.RatingAudio > 0)
                    {
                        ratings_audio[comment.Author] = comment.RatingAudio;
                    }
                }

                // create comment statistics
                int num5 = 0, num3 = 0, num0 = 0;
                int tsum = 0;
                int tnum = 0;
                foreach (string name in ratings.Keys)
                {
                    int val = ratings[name];
                    // Overall values 0, 50 and 100 score 1, 3 and 5 points. Any other value is
                    // neither summed nor counted.
                    if (val == 0)
                    {
                        num0++;
                        tsum += 1;
                        tnum++;
                    }
                    else if (val == 50)
                    {
                        num3++;
                        tsum += 3;
                        tnum++;
                    }
                    else if (val == 100)
                    {
                        num5++;
                        tsum += 5;
                        tnum++;
                    }
                }
                int tsum_img = 0;
                int num_img = 0;
                foreach (string name in ratings_image.Keys)
                {
                    int val = ratings_image[name];
                    if (val > 0)
                    {
                        tsum_img += val;
                        num_img++;
                    }
                }
                int tsum_audio = 0;
                int num_audio = 0;
                foreach (string name in ratings_audio.Keys)
                {
                    int val = ratings_audio[name];
                    if (val > 0)
                    {
                        tsum_audio += val;
                        num_audio++;
                    }
                }

                Rating = FormatRating(tsum, tnum);
                RatingImage = FormatRating(tsum_img, num_img);
                RatingAudio = FormatRating(tsum_audio, num_audio);
            }
            catch (Exception e)
            {
                // Fields not yet assigned when an exception occurs keep their earlier values.
                AppLog.Log("CreateStatistics", e);
            }
        }

        private string FormatRating(int sum, int num)
        {
            // Zero entries give null, which also avoids dividing by zero.
            if (num <= 0)
            {
                return null;
            }
            // The average is mapped linearly from 1..5 onto 1..10. For example, an average of 1
            // gives 1, an average of 5 gives 10, and an average of 3 gives 5.5, which Math.Round's
            // default rounds to 6.
            double avg = (double)sum / num;
            // 0->1
            // 100->10
            int val = (int)System.Math.Round((avg - 1) * 9 / 4 + 1);
            // show number between 1 and 5
            int ratingLevel = (val + 1) / 2;
            // (val + 1) / 2 maps 1..10 to a label level of 1..5, so a score of 6 looks up
            // "rating_3".
            return val + "/10 - " + resources["rating_" + ratingLevel];
        }
    }
}
