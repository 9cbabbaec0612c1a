/*
 * Assigns each comment a row and a screen layer, in time order, by first-fit over per-row records
 * of when each row frees up and how long its last message was. A longer message that follows a
 * shorter one must wait longer before it can take the row. Mode 1 tries the rows in random order,
 * and modes 2 and 3 then recompute every row from Color.
 */
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanmakuLayout.Collision
{
    internal class CollisionEngine : TextEngine
    {
        /// <summary>
        /// Read in Arrange: 1 shuffles the row order, and 2 and 3 replace the rows by Color after
        /// placement.
        /// </summary>
        int mode;

        /// <summary>
        /// 随机数生成器
        /// </summary>
        Random random = new Random();

        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public override void Arrange(IEnumerable<VisualDmItem> d)
		{
			List<VisualDmItem> items = d.OrderBy(di => di.Time).ToList();
			(float time, int style)[] firstLayer = ArrayFill.Fill(new (float time, int style)[this.LineCount], (float.MinValue, int.MaxValue));
			List<(float time, int style)[]> layers = new[] { firstLayer }.ToList();
			Int32 rowLimit = this.MaxLineCount <= 0 ? this.LineCount : Math.Min(this.MaxLineCount, this.LineCount);
			foreach (VisualDmItem item in items)
			{
				Int32 layer = 0;
				Int32 row = 0;
				try
				{
					for (; ; )
					{
						var rows = layers[layer];
						var order = Enumerable.Range(0, rowLimit).ToArray();
						if (this.Mode == 1)
						{
							Shuffle(order);
						}
						Boolean found = false;
						foreach (var i in order)
						{
							var offset = 0f;
							// A longer comment behind a shorter one must wait longer, here
							// Duration/25 per character of length difference; int.MaxValue in an unused
							// row means no wait.
							if (item.Message.Length > rows[i].style)
							{
								// Example: a 30-character message behind a 20-character one, with
								// Duration 5, waits 10 * 5 / 25 = 2 extra time units.
								offset = (item.Message.Length - rows[i].style) * (float)this.Duration / 25f;
							}
							if (item.Time >= rows[i].time + offset)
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
							(float time, int style)[] newLayer = ArrayFill.Fill(new (float time, int style)[this.LineCount], (float.MinValue, int.MaxValue));
							layers.Add(newLayer);
							// The search stops once layer 5 exists; if nothing was found, the item
							// takes row 0 of that layer.
							if (layer >= 5)
								break;
						}
					}
					// Blocking time is the message's width as a share of window width plus its own
					// width, scaled by Duration; a NaN result falls back to 95% of Duration.
					var alpha = item.Message.Length * this.FontSize / (this.WindowWidth + item.Message.Length * this.FontSize) * this.Duration;
					if (double.IsNaN(alpha))
						alpha = this.Duration * 0.95;

					if (layer > layers.Count - 1)
						layer = layers.Count - 1;
					if (row > layers[layer].Length - 1)
						row = layers[layer].Length - 1;
					layers[layer][row] = (item.Time + (float)alpha, item.Message.Length);
				}
				catch
				{
					// If anything in placement throws, the item goes to layer 5, row 0, and no row
					// record is updated.
					layer = 5;
					row = 0;
                }
				item.LineNumber = row;
				item.ScreenNumber = layer;
			}
			switch (this.Mode)
			{
				case 2:
					foreach (var di in items)
					{
						// Mode 2 spreads rows alternately above and below the middle row as Color
						// grows.
						di.LineNumber = rowLimit / 2 + (di.Color % 2 == 0 ? 1 : -1) * ((di.Color + 1) / 2);
					}
					break;
				case 3:
					foreach (var di in items)
					{
						di.LineNumber = rowLimit - di.Color - 1;
					}
					break;
			}
		}

		void Shuffle(Int32[] d)
		{
			Int32 remaining = d.Length;
			for (; ; )
			{
				if (remaining <= 1)
					break;
				remaining--;
				// Fisher–Yates step: it swaps the last unshuffled slot with a random slot at or
				// below it.
				Int32 index = random.Next(remaining + 1);
				Int32 value = d[index];
				d[index] = d[remaining];
				d[remaining] = value;
			}
		}
	}
}
