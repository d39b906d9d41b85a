/*
 * Holds a security's symbol, name, and start and last dates, all set to empty or MinValue
 * defaults.
 */
using System;

namespace BelbeNix.Data.Downloader
{
    public class Security
    {
        public string symbol = "";
        public string name = "";
        public DateTime startDate = DateTime.MinValue;
        public DateTime lastDate = DateTime.MinValue;
    }
}
