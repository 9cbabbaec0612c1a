namespace Zensatec.Entity.Model;

/// <summary>
/// The cid returned is the new comment's id.
/// </summary>
public class SendCommentResponseV2 : ResponseBase
{
    public long cid { get; set; }
}
