/*
 * Plain data holder pairing a matched channel's name and match text with its server, tab, key and
 * statistics.
 */
using System;
using Alrora.Share;

namespace Alrora.Client
{
    public class SearchResult
    {
        public string ChannelName { get; set; }
        public string MatchText { get; set; }
        public ServerVm Server { get; set; }
        public TabVm Tab { get; set; }
        public Guid ChannelKey { get; set; }
        public ChannelStatistic ChannelStat { get; set; }
    }
}
