/*
 * Plain data holder: a version string with a count and a percentage.
 */
using System;
using System.Xml.Serialization;

namespace NntpApp.nntp.zalrador
{
    public class UpdateStat
    {
        public string Version;
        public int Count;
        public int Percent;
    }
}
