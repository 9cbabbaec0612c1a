using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PeldeRen.Client.Model.Utility;
using Torlatro.DmEngine;

namespace DanmakuXmlExport
{
    internal static class DanmakuXmlWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task SaveAsync(IEnumerable<DmItem> danmakus, object xmlPath, int vid = 10000)
        {
            // Task.Run moves the lazy enumeration, the serialization and the file write off the
            // calling thread; any exception surfaces when the returned task is awaited.
            await Task.Run(delegate
            {
                DanmakuDocument i = DanmakuXmlWriter.ToDocument(danmakus, vid);
                var serializer = new XmlSerializer(typeof(DanmakuDocument));
                // The object path is cast to string, so a non-string argument throws;
                // FileMode.Create overwrites an existing file.
                using (var output = new FileStream((string)xmlPath, FileMode.Create))
                {
                    serializer.Serialize(output, i);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DanmakuDocument ToDocument(IEnumerable<DmItem> danmakus, int vid = 10000)
        {
            return new DanmakuDocument()
            {
                Chatid = vid.ToString(),
                Chatserver = "121.201.17.42",
                Mission = "0",
                Maxlimit = "2000",
                Max_count = "2000",
                Source = "k-v",
                StartStamp = "0",
                EndStamp = "1",
                Danmakus = danmakus.Select(di => new DanmakuEntry()
                {
                    Text = di.Message,
                    P = string.Join(",", di.Time, (int)di.Mode, 25, di.Color, (long)di.Timestamp, 0, "0", 0),
                }).ToList(),
            };
        }
    }
}
