/*
 * Places comments in time order into the first row of the first screen layer whose previous
 * comment has started at least Duration earlier. Each placement blocks its row until its start
 * time plus Duration. When every row of every layer is busy, a new layer is opened, up to layer 5.
 */
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanmakuLayout.Lanes
{
    internal class LaneEngine : TextEngine
    {
        public override void Arrange(IEnumerable<VisualDmItem> d)
        {
			List<VisualDmItem> items = d.OrderBy(di => di.Time).ToList();
			float[] firstLayer = ArrayFill.Fill(new float[this.LineCount], float.MinValue);
			List<float[]> layers = new[] { firstLayer }.ToList();
			Int32 rowLimit = this.MaxLineCount <= 0 ? this.LineCount : Math.Min(this.MaxLineCount, this.LineCount);
			foreach (VisualDmItem item in items)
			{
				Int32 layer = 0;
				Int32 row = 0;
				Boolean found = false;
				for (; ; )
				{
					float[] rows = layers[layer];
					// Only rows below rowLimit are tried, so a MaxLineCount above zero caps the
					// usable rows.
					for (Int32 i = 0; i < rowLimit; i++)
					{
						if (item.Time >= rows[i])
                        {
							row = i;
							found = true;
							break;
						}
					}
					if (found)
						break;
					layer++;
					if (layer >= layers.Count)
					{
						float[] newLayer = ArrayFill.Fill(new float[this.LineCount], float.MinValue);
						layers.Add(newLayer);
						if (layer >= 5)
							break;
					}
				}
				if (layer > layers.Count - 1)
					layer = layers.Count - 1;
				if (row > layers[layer].Length - 1)
					row = layers[layer].Length - 1;
				layers[layer][row] = item.Time + (float)this.Duration;
				item.LineNumber = row;
				item.ScreenNumber = layer;
			}
		}
	}
}
