/*
 * Wraps a TV channel record for client pages by copying its fields and adding the address's host
 * name and an ownership flag.
 */
using System;
using Zensatec.Entity.ServiceEntity;

namespace PeldeRen.Client.Pages
{
  public class TvChannelItemVM : TvChannelItem
  {
    public TvChannelItemVM()
    {
    }

    public TvChannelItemVM(TvChannelItem tci)
    {
      base.Address = tci.Address;
      base.ChannelId = tci.ChannelId;
      base.ChannelName = tci.ChannelName;
      base.Recommend = tci.Recommend;
      base.UserId = tci.UserId;
      // The Uri constructor throws if Address is null or not an absolute URI.
      Site = new Uri(base.Address).Host;
    }

    public override string ToString()
    {
      // Site is appended directly, with no separator.
      return base.ToString() + this.Site;
    }

    public bool IsMyChannel { get; set; }

    public string Site { get; set; }
  }
}
