using System;
using System.Collections;
using System.Collections.Generic;
using Nancy.Json;

namespace DownloadStateJson
{
    class DownloadStateConverter : JavaScriptPrimitiveConverter
    {
        public override object Deserialize(object primitiveValue, Type type, JavaScriptSerializer serializer)
        {
            // Any incoming value reads back as PendingDownload, whatever number was sent.
            return Zensatec.Download.DownloadState.PendingDownload;
        }

        public override object Serialize(object obj, JavaScriptSerializer serializer)
        {
            var val = obj as Zensatec.Download.DownloadState?;
            // A null or non-DownloadState value is written as 0, the same code as PendingDownload.
            switch (val ?? Zensatec.Download.DownloadState.PendingDownload)
            {
                case Zensatec.Download.DownloadState.PendingDownload:
                    return 0;
                case Zensatec.Download.DownloadState.Downloading:
                // Downloading and Prepared share code 1, so the numeric output cannot tell them
                // apart.
                case Zensatec.Download.DownloadState.Prepared:
                    return 1;
                case Zensatec.Download.DownloadState.Completed:
                    return 2;
                case Zensatec.Download.DownloadState.Failed:
                    return 3;
                case Zensatec.Download.DownloadState.Hash:
                    return 4;
                case Zensatec.Download.DownloadState.Deleted:
                    return 5;
                case Zensatec.Download.DownloadState.Seeding:
                    return 6;
                case Zensatec.Download.DownloadState.Paused:
                    return 7;
                default:
                    // Any enum value without a case here makes serialization throw.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override IEnumerable<Type> SupportedTypes => new[] {typeof(Zensatec.Download.DownloadState), };
    }
}
