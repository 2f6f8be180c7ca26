/*
 * Extends Tile with one settable image, typed through the Bitmap alias.
 */
using LanraVia.Cyterix;
using System.Drawing;
using Bitmap = kG.RasterImage;

namespace SylaNor.Maps.Source
{
	class CyterixImageTile : Tile
	{
		public Bitmap Image { get; set; }
	}

}
