/*
 * Builds a SendCommentEntity from a DmItem and a file name, both passed as object and cast, so
 * other types throw InvalidCastException.
 */
using Zensatec.Cache.Entity;
using Torlatro.DmEngine;

namespace CacheMappingExtensions
{
    static partial class EntityMappers
    {
        public static SendCommentEntity ToSendCommentEntity(this object dmItem, object fileName)
        {
            SendCommentEntity entity = new SendCommentEntity()
            {
                FileName = (string)fileName,
                Color = ((DmItem)dmItem).Color,
                Message = ((DmItem)dmItem).Message,
                Mode = (int)((DmItem)dmItem).Mode,
                Pool = ((DmItem)dmItem).Pool,
                Time = (float)((DmItem)dmItem).Time,
                UserID = ((DmItem)dmItem).UserID,
            };
            return entity;
        }
    }
}
