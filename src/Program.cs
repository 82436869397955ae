/*
 * Turns every image in the Objects and Tiles folders under the working directory into a C header
 * holding 8x8 tile arrays and a color palette. For each folder, MakeFile reads the images tile by
 * tile, converts each pixel color through ColorToHex, and writes that color's 1-based position in
 * the shared palette list, or 0 for pure magenta. The palette is static state reset at the start
 * of each MakeFile call, so each header gets its own palette. The #define and palette array are
 * added only after all images are read, since the palette size is known only then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;

namespace Complete_Sprite {
    class Program {

        /// <summary>
        /// Hex color strings in order of first appearance across all images of the current folder;
        /// entry i is written into tiles as value i+1.
        /// </summary>
        private static IList<string> _palette;

        static void Main(string[] args) {
            MakeFile("Objects", "OBJ_PALETTE_SIZE", "_objPalette", "objects.h");
            MakeFile("Tiles", "TILE_PALETTE_SIZE", "_tilePalette", "tiles.h");
            
        }

        public static void MakeFile(string folder, string paletteDef, string paletteNam, string fileNam) {

            string output = "";
            _palette = new List<string>();
            foreach (var fullpath in Directory.GetFiles(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + folder)) {
                string file = fullpath.Split(Path.DirectorySeparatorChar).Last();

                Bitmap image = new Bitmap(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + folder + Path.DirectorySeparatorChar + file);

                // A 16x16 image gives 2*2 = 4 tiles and is declared as [4][64]; only an image with
                // exactly one full tile omits the outer dimension and the per-tile braces.
                bool isSingle = image.Width / 8 * (image.Height / 8) == 1;

                output += ("\n\nuint8_t " + ToSpriteName(file) + "Tile" + (!isSingle ? "[" + (image.Width / 8 * (image.Height / 8)) + "]" : "") + "[64] =\n{\n");

                // Tiles are output row by row.
                // Pixels past the last full 8-pixel multiple are dropped.
                for (var row = 0; row < image.Height / 8; row++) {
                    for (var column = 0; column < image.Width / 8; column++) {
                        if (!isSingle)
                            output += ("\t{\n");

                        for (var tileY = row * 8; tileY < row * 8 + 8; tileY++) {
                            output += (!isSingle ? "\t" : "") + "\t";
                            for (var tileX = column * 8; tileX < column * 8 + 8; tileX++) {
                                if (image.GetPixel(tileX, tileY) != Color.FromArgb(255, 255, 0, 255)) {
                                    // MAKE SURE the color is in our palette
                                    if (!_palette.Contains(ColorToHex(image.GetPixel(tileX, tileY))))
                                        _palette.Add(ColorToHex(image.GetPixel(tileX, tileY)));

                                    // One is added because tile value 0 is kept for magenta
                                    // pixels, so the first palette color is written as 0x01.
                                    output += "0x" + ((_palette.IndexOf(ColorToHex(image.GetPixel(tileX, tileY)))) + 1).ToString("X2") + ",";
                                } else
                                    output += "0x00,";
                                
                            }
                            output += ("\n");
                        }
                        if (!isSingle)
                            output += ("\t},\n");
                    }

                }

                output += ("};\n\n");
            }

            // The header goes in front of the tile arrays here, because _palette.Count is only
            // final after every image in the folder has been scanned.
            output = "#include \"gba.h\"\n\n#define " + paletteDef + " " + _palette.Count + output + "uint16_t " + paletteNam + "[" + _palette.Count + "] = \n{\n";
            int paletteIndex = 0;
            // paletteIndex counts down from 8, so a tab is emitted before the 1st, 9th, 17th and
            // later palette entries.
            foreach (var colors in _palette) {
                if (paletteIndex == 0) {
                    output += "\t";
                    paletteIndex = 8;
                }
                paletteIndex--;
                output += "0x" + colors + ",";
            }

            output += "\n};";

            StreamWriter theFile = new StreamWriter(fileNam);
            theFile.Write(output);
            theFile.Close();
        }

        public static string ToSpriteName(string f) {
            //make first always lowercase
            f = f[0].ToString().ToLower() + f.Substring(1);
            //strip the extension
            f = f.Split('.').First();

            return "_" + f;
        }

        public static string ColorToHex(Color c) {
            // To HEX
            int s = 0;
            // Each channel becomes an even 5-bit value from 0 to 30, packed blue-high and red-low;
            // for R=200, G=100, B=0 the result is 24 + (12<<5) = 0x198, written as "0198".
            s += ((int)(Math.Floor((double)c.B / 16)*2)) << 10;
            s += ((int)(Math.Floor((double)c.G / 16)*2)) << 5;
            s += ((int)(Math.Floor((double)c.R / 16)*2));

            return s.ToString("X4");
        }

        /// <summary>
        /// Returns the zero-based list position, one less than the value written into tiles, or -1
        /// when the color has not been seen.
        /// </summary>
        public static int ColorInPalette(Color c) {
            if (_palette.Contains(ColorToHex(c)))
                return _palette.IndexOf(ColorToHex(c));
            else
                return -1;
        }


    }
}
