/*
 * Turns a cached CommentEntity into a DmItem for the comment engine; the object argument is cast
 * on each field read, so any other type throws InvalidCastException.
 */
using Zensatec.Cache.Entity;
using Torlatro.DmEngine;

namespace CacheMappingExtensions
{
    static partial class EntityMappers
    {
        public static DmItem ToDmItem(this object comment)
        {
            DmItem item = new DmItem()
            {
                Color = ((CommentEntity)comment).Color,
                Message = ((CommentEntity)comment).Message,
                Mode = (TextMode)((CommentEntity)comment).Mode,
                Pool = ((CommentEntity)comment).Pool,
                Time = (float)((CommentEntity)comment).Time,
                UserID = ((CommentEntity)comment).UserID
            };
            return item;
        }
    }
}
