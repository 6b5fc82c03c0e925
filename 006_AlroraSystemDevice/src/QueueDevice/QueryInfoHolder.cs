/*
 * Bundles a message query request, its response and a zero-based page number, and renders that
 * page's range as text.
 */
namespace Alrora.SystemDevice.QueueDevice
{
  using System;
  using Alrora.Share;

  public class QueryInfoHolder
  {
    public MessageQueryRequest queryRequest { get; set; }
    public MessageQueryResponse queryResponse { get; set; }
    public int queryPage { get; set; }

    public override string ToString()
    {
      int first = queryPage * queryRequest.Count;
      // Page 1 with Count 10 and 7 returned messages gives first 10 and last 17, shown as "11 to
      // 17".
      int last = first + Math.Min(queryResponse.Messages.Count, queryRequest.Count);
      if (queryPage == 0 && queryResponse.Messages.Count == 0)
        return "No Messages";
      return queryResponse.TotalMatches != 0 ? string.Format("{0} to {1}"  + " of {2}", first + 1, last, queryResponse.TotalMatches) : string.Format("{0} to {1}", first + 1, last);
    }
  }
}
