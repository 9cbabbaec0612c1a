/*
 * Response adding a single episode id to the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class AiMatchSuggestionResponse : ResponseBase
{
    public long episodeId { get; set; }
}
