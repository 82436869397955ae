using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace Complete_Sprite {
    public class ProgramTests {

        static readonly Color Magenta = Color.FromArgb(255, 0, 255);

        // Saves one image in Objects/ and one in Tiles/ of a fresh folder, runs Main there as a
        // user would and returns objects.h and tiles.h.
        static string[] Run() {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // 17x17: four tiles, red, magenta / green, red, and a blue margin past the last whole 8.
            Save(folder, "Objects", "Hero.png", 17, 17, (x, y) =>
                x > 15 || y > 15 ? Color.Blue : y < 8 ? (x < 8 ? Color.Red : Magenta) : x < 8 ? Color.Lime : Color.Red);
            Save(folder, "Tiles", "Grass.png", 8, 8, (x, y) => Color.Lime);

            string before = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try {
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            } finally {
                Directory.SetCurrentDirectory(before);
            }
            return new[] { File.ReadAllText(Path.Combine(folder, "objects.h")), File.ReadAllText(Path.Combine(folder, "tiles.h")) };
        }

        static void Save(string folder, string sub, string name, int width, int height, Func<int, int, Color> colour) {
            Directory.CreateDirectory(Path.Combine(folder, sub));
            using (var image = new Bitmap(width, height)) {
                for (var x = 0; x < width; x++)
                    for (var y = 0; y < height; y++)
                        image.SetPixel(x, y, colour(x, y));
                image.Save(Path.Combine(folder, sub, name), System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        // Eight rows of eight values, each row indented by indent and one more tab.
        static string Rows(string value, string indent) {
            return string.Concat(Enumerable.Repeat(indent + "\t" + string.Concat(Enumerable.Repeat(value + ",", 8)) + "\n", 8));
        }

        static string Tile(string value) {
            return "\t{\n" + Rows(value, "\t") + "\t},\n";
        }

        [Fact]
        public void ObjectsHeaderHoldsTilesRowByRowAndItsPalette() {
            Assert.Equal("#include \"gba.h\"\n\n#define OBJ_PALETTE_SIZE 2\n\nuint8_t _heroTile[4][64] =\n{\n"
                + Tile("0x01") + Tile("0x00") + Tile("0x02") + Tile("0x01")
                + "};\n\nuint16_t _objPalette[2] = \n{\n\t0x001E,0x03C0,\n};", Run()[0]);
        }

        [Fact]
        public void TilesHeaderHoldsAFlatTileAndItsOwnPalette() {
            Assert.Equal("#include \"gba.h\"\n\n#define TILE_PALETTE_SIZE 1\n\nuint8_t _grassTile[64] =\n{\n"
                + Rows("0x01", "") + "};\n\nuint16_t _tilePalette[1] = \n{\n\t0x03C0,\n};", Run()[1]);
        }

        [Fact]
        public void ColorsAndNamesAreConverted() {
            // B 200/16 -> 12*2 = 24 at bit 10, G 50/16 -> 3*2 = 6 at bit 5, R 100/16 -> 6*2 = 12.
            Assert.Equal("60CC", Program.ColorToHex(Color.FromArgb(100, 50, 200)));
            Assert.Equal("_big", Program.ToSpriteName("Big.Boss.png"));
        }
    }
}
