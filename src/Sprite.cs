/*
 * Draws a texture from a streamed dictionary at a rectangle given in UI pixels. The constructor
 * requests the dictionary, and Draw has to be called every frame for the sprite to stay on screen.
 */
using System.Drawing;
namespace ArrestWarrant
{
	public class Sprite
	{
		public System.Drawing.Point Position;
		public Size Size;
		public Color Color;
		public bool Visible;
		public float Heading;
		private string _textureDict;
		private string _textureName;
		public Sprite(string textureDict, string textureName, System.Drawing.Point position, Size size, float heading, Color color)
		{
			GTA.Native.Function.Call(GTA.Native.Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, true);
			_textureDict = textureDict;
			_textureName = textureName;
			Position = position;
			Size = size;
			Heading = heading;
			Color = color;
			Visible = true;
		}
		/// <summary>
		/// Defaults to no rotation and opaque white, which leaves the texture untinted.
		/// </summary>
		public Sprite(string textureDict, string textureName, System.Drawing.Point position, Size size)
		{
			GTA.Native.Function.Call(GTA.Native.Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, true);
			_textureDict = textureDict;
			_textureName = textureName;
			Position = position;
			Size = size;
			Heading = 0;
			Color = Color.FromArgb(255, 255, 255, 255);
			Visible = true;
		}
		public void Draw()
		{
			if (Visible)
			{
				// Converts pixels to fractions of the UI size and moves to the rectangle's centre,
				// so a 20-pixel sprite at X = W-200 is drawn centred at (W-190)/W.
				float scaleX = (float)Size.Width / GTA.UI.WIDTH;
				float scaleY = (float)Size.Height / GTA.UI.HEIGHT;
				float posX = (float)Position.X / GTA.UI.WIDTH + scaleX * 0.5f;
				float posY = (float)Position.Y / GTA.UI.HEIGHT + scaleY * 0.5f;
				GTA.Native.Function.Call(GTA.Native.Hash.DRAW_SPRITE, _textureDict, _textureName, posX, posY, scaleX, scaleY, Heading, Color.R, Color.G, Color.B, Color.A);
			}
		}
	}
}
