using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DanmakuLayout.Collision
{
    internal class CollisionEngine : TextEngine
    {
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
			(float time, int style)[] firstLayer = ArrayFill.Fill(new (float time, int style)[this.RowCount], (float.MinValue, int.MaxValue));
			List<(float time, int style)[]> layers = new[] { firstLayer }.ToList();
			Int32 rowLimit = this.MaxRows <= 0 ? this.RowCount : Math.Min(this.MaxRows, this.RowCount);
			foreach (VisualDmItem item in items)
			{
				Int32 layer = 0;
				Int32 row = 0;
				try
				{
					for (; ; )
					{
						var rows = layers[layer];
						// Only the first rowLimit rows are searched; MaxRows of zero or less means
						// all rows.
						var order = Enumerable.Range(0, rowLimit).ToArray();
						if (this.ArrangeMode == 1)
						{
							Shuffle(order);
						}
						Boolean found = false;
						foreach (var i in order)
						{
							var offset = 0f;
							// A longer comment behind a shorter one must wait longer, here
							// Duration/25 per unit of Style difference; int.MaxValue in an unused
							// row means no wait.
							if (item.Data.Style > rows[i].style)
							{
								offset = (item.Data.Style - rows[i].style) * (float)this.Duration / 25f;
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
							(float time, int style)[] newLayer = ArrayFill.Fill(new (float time, int style)[this.RowCount], (float.MinValue, int.MaxValue));
							layers.Add(newLayer);
							if (layer >= 5)
								break;
						}
					}
					// Time until the comment's tail clears the right edge: length/(width+length)
					// of Duration, e.g. length 200, width 800, Duration 5 gives 1.
					var alpha = item.Data.Style * this.FontSize / (this.CanvasWidth + item.Data.Style * this.FontSize) * this.Duration;
					// NaN comes from 0/0 when the canvas width and the length are both zero.
					if (double.IsNaN(alpha))
						alpha = this.Duration * 0.95;

					if (layer > layers.Count - 1)
						layer = layers.Count - 1;
					if (row > layers[layer].Length - 1)
						row = layers[layer].Length - 1;
					layers[layer][row] = (item.Time + (float)alpha, item.Data.Style);
				}
				catch
				{
					// Any exception puts the comment in layer 5, row 0.
					layer = 5;
					row = 0;
                }
				item.VerticalPos = row;
				item.HorizontalPos = layer;
			}
			switch (this.ArrangeMode)
			{
				case 2:
					foreach (var di in items)
					{
						// Mode 2 spreads outward from the middle by Color: 0 goes to mid-1, 1 to
						// mid-1, 2 to mid+2.
						di.VerticalPos = rowLimit / 2 + (di.Color % 2 == 0 ? 1 : -1) * ((di.Color + 1) / 2);
					}
					break;
				case 3:
					foreach (var di in items)
					{
						// Mode 3 reverses the order, so Color 0 goes to the last row.
						di.VerticalPos = rowLimit - di.Color - 1;
					}
					break;
			}
		}

		/// <summary>
		/// Fisher–Yates shuffle in place; arrays of length 0 or 1 are left as they are.
		/// </summary>
		void Shuffle(Int32[] d)
		{
			Int32 remaining = d.Length;
			for (; ; )
			{
				if (remaining <= 1)
					break;
				remaining--;
				Int32 index = random.Next(remaining + 1);
				Int32 value = d[index];
				d[index] = d[remaining];
				d[remaining] = value;
			}
		}
	}
}
