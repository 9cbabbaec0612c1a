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
            // Any incoming value reads back as WaitingForStart, whatever number was sent.
            return Zensatec.Download.DownloadState.WaitingForStart;
        }

        public override object Serialize(object obj, JavaScriptSerializer serializer)
        {
            var val = obj as Zensatec.Download.DownloadState?;
            // A null or non-DownloadState value is written as 0, the same code as WaitingForStart.
            switch (val ?? Zensatec.Download.DownloadState.WaitingForStart)
            {
                case Zensatec.Download.DownloadState.WaitingForStart:
                    return 0;
                case Zensatec.Download.DownloadState.Downloading:
                // Downloading, Starting and Metadata share code 1, so the numeric output cannot
                // tell them apart.
                case Zensatec.Download.DownloadState.Starting:
                case Zensatec.Download.DownloadState.Metadata:
                    return 1;
                case Zensatec.Download.DownloadState.Completed:
                    return 2;
                case Zensatec.Download.DownloadState.Error:
                    return 3;
                case Zensatec.Download.DownloadState.Hashing:
                    return 4;
                case Zensatec.Download.DownloadState.Deleted:
                    return 5;
                case Zensatec.Download.DownloadState.Seeding:
                    return 6;
                // A queued or restored task is Stopped, so it reads as paused.
                case Zensatec.Download.DownloadState.Paused:
                case Zensatec.Download.DownloadState.Stopping:
                case Zensatec.Download.DownloadState.Stopped:
                    return 7;
                default:
                    // Any enum value without a case here makes serialization throw.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override IEnumerable<Type> SupportedTypes => new[] {typeof(Zensatec.Download.DownloadState), };
    }
}
