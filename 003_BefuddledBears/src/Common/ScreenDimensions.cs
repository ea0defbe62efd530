/*
 * Maps a physical window onto a logical sprite space whose height stays fixed at the constructor's
 * height. Resize letterboxes or pillarboxes the window so the viewport's aspect stays between 4:3
 * and 16:9. It then derives one uniform scale from the viewport height, recomputes the logical
 * width for the actual aspect, and refreshes three inset rectangles: one for the current logical
 * size, one for the 16:9 size and one for the 4:3 size. Until the first Resize, the logical and
 * physical sizes are zero and the matrix is identity. Subscribers are notified only after every
 * field is updated.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Sprites;

namespace BefuddledBears.Common
{
	public class ScreenDimensions : IScreen
	{
		private Vector2 logicalDim;
		private Vector2 thinLogDim;
		private Vector2 wideLogDim;
		private Vector2 physicalDim;
		private ResizableRect imageableRect;
		private ResizableRect thinImageRect;
		private ResizableRect wideImageRect;
		private Matrix spriteComp;
		private Viewport screenViewport;

		public event SpriteScreenDimensionsChangeDelegate OnSpriteScreenDimensionsChange;
		public Vector2 SpriteScreenDimensions
		{
			get
			{
				return logicalDim;
			}
		}
		public Vector2 SpriteScreenDimensions16_9
		{
			get
			{
				return wideLogDim;
			}
		}
		public Vector2 SpriteScreenDimensions4_3
		{
			get
			{
				return thinLogDim;
			}
		}
		public Vector2 PhysicalDimensions
		{
			get
			{
				return physicalDim;
			}
		}
		public ResizableRect ImageableRect
		{
			get
			{
				return imageableRect;
			}
		}
		public ResizableRect ImageableRect16_9
		{
			get
			{
				return wideImageRect;
			}
		}
		public ResizableRect ImageableRect4_3
		{
			get
			{
				return thinImageRect;
			}
		}
		public Matrix SpriteTransformMatrix
		{
			get
			{
				return spriteComp;
			}
		}
		public Viewport ScreenViewport
		{
			get
			{
				return screenViewport;
			}
		}

		public ScreenDimensions(Vector2 log)
		{
			logicalDim = Vector2.Zero;
			physicalDim = Vector2.Zero;
			// The 4:3 size keeps the given height and derives its width from it, e.g. log (1280,
			// 720) gives (960, 720); the given vector itself is stored as the 16:9 size.
			thinLogDim = new Vector2(log.Y * 4f / 3f, log.Y);
			wideLogDim = log;

			wideImageRect = new ResizableRect();
			thinImageRect = new ResizableRect();
			imageableRect = new ResizableRect();
			spriteComp = Matrix.Identity;
			screenViewport = new Viewport();
		}

		/// <summary>
		/// Centres dim inside the current logicalDim, then insets it by 10% on every side, keeping
		/// 80% of each dimension. For example, logicalDim (1280, 720) and dim (960, 720) give lw =
		/// 320 and lh = 0, so the rectangle is x = 160 + 96 = 256, y = 72, 768 x 576. It reads
		/// logicalDim, so it is only meaningful once that field is set.
		/// </summary>
		private Rectangle makeImageableRect(Vector2 dim)
		{
			float lw = logicalDim.X - dim.X;
			float lh = logicalDim.Y - dim.Y;
			return new Rectangle((int)(lw / 2 + dim.X * 0.1f), (int)(lh / 2 + dim.Y * 0.1f),
				(int)(dim.X * 0.8f), (int)(dim.Y * 0.8f));
		}

		public void Resize(int pwidth, int pheight)
		{
			double ratio = (double)pwidth / pheight;
			int width = pwidth;
			int height = pheight;
			int x = 0;
			int y = 0;
			// A window wider than 16:9 is pillarboxed. For example, 2560 x 1080 gives scaledWidth
			// 1920 and fillWidth 640, so x = 320 and width = 1920; adding 0.5 rounds the offset.
			if (ratio > (16d / 9))
			{
				double scaledWidth = pheight * 16d / 9;
				double fillWidth = pwidth - scaledWidth;
				x = (int)(fillWidth / 2 + 0.5);
				width = (int)scaledWidth;
			}
			else if (ratio < (4d / 3))
			{
				// A window taller than 4:3 is letterboxed, e.g. 1024 x 1024 gives scaledHeight
				// 768, so y = 128 and height = 768. Aspects between 4:3 and 16:9 keep the full
				// window with x = y = 0.
				double scaledHeight = pwidth * 3d / 4;
				double fillHeight = pheight - scaledHeight;
				y = (int)(fillHeight / 2 + 0.5);
				height = (int)scaledHeight;
			}
			this.screenViewport = new Viewport()
			{
				X = x,
				Y = y,
				Width = width,
				Height = height,
				MinDepth = 0f,
				MaxDepth = 1f
			};

			this.physicalDim = new Vector2(pwidth, pheight);
			// The scale comes from the viewport height over the logical height, e.g. 1080 / 720 =
			// 1.5, and applies equally on both axes so sprites are not stretched.
			float scale = height / wideLogDim.Y;
			{ // Sprite rendering changes
				spriteComp = Matrix.CreateScale(scale, scale, 1f);
				double widthWithinLimits = (double)width / height;
				// The logical width follows the viewport's aspect, e.g. 1440 x 1080 gives 720 *
				// 4/3 = 960. Because of the clamping above, it always lies between the 4:3 and
				// 16:9 widths for this height.
				float nw = (float)Math.Round(wideLogDim.Y * widthWithinLimits);
				logicalDim = new Vector2(nw, wideLogDim.Y);
				// This must follow the logicalDim assignment, because all three rectangles are
				// centred within the new logicalDim.
				imageableRect.Rectangle = makeImageableRect(logicalDim);
				wideImageRect.Rectangle = makeImageableRect(wideLogDim);
				thinImageRect.Rectangle = makeImageableRect(thinLogDim);
			}
			if (OnSpriteScreenDimensionsChange != null)
			{
				OnSpriteScreenDimensionsChange(this);
			}
		}
	}
}
