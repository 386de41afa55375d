/*
 * Runs the MapEditor scene through GameRun and drives MapEditorManager with tap commands naming a
 * method and its arguments, alongside touches and drags on tile objects; results are read from the
 * screen dump, the log and the JSON that SaveMap writes. Map1 builds the path of map1.json inside
 * the map bundle under a given root: most tests load it from TestServer.Root and save into
 * run.Persistent, while the level test copies Assets to a temporary root so it can save over the
 * bundle itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // The map editor, started as its own scene: loading, painting, resizing and saving maps, areas and entrances.
    public class EditorTests
    {
        static string Map1(string root) { return Path.Combine(root, "Assets", "StreamingAssets", "map1", "map1.bdl", "Map", "map1", "Data", "map1.json"); }

        /// <summary>
        /// The three-second wait gives the scene time to start before the first command.
        /// </summary>
        static GameRun Editor() { var run = new GameRun(scene: "MapEditor"); run.Do("wait 3"); return run; }

        static GameRun EditorWithMap1()
        {
            var run = Editor();
            run.Do("tap MapEditorManager.LoadMap " + Map1(TestServer.Root), "wait 1");
            return run;
        }

        static JsonElement Saved(string path) { return JsonDocument.Parse(File.ReadAllText(path)).RootElement; }

        /// <summary>
        /// Formats a tile object such as {x:9, y:13} as "9,13", the form every position check
        /// compares.
        /// </summary>
        static string Tile(JsonElement t) { return t.GetProperty("x").GetInt32() + "," + t.GetProperty("y").GetInt32(); }

        /// <summary>
        /// First throws if no area has the id, failing the test rather than returning a default.
        /// </summary>
        static JsonElement Area(JsonElement map, int id) { return map.GetProperty("areas").EnumerateArray().First(a => a.GetProperty("id").GetInt32() == id); }

        /// <summary>
        /// Multiline makes ^ and $ match at each line, and the name is escaped, so only lines
        /// holding the name alone count: "  grill(Clone)" counts, "grill(Clone) atlas=x" does not.
        /// </summary>
        static int Count(string screen, string name) { return Regex.Matches(screen, "^\\s*" + Regex.Escape(name) + "$", RegexOptions.Multiline).Count; }

        [Fact]
        public void OpensWithABlankMapThenLoadsTheMapFileTheMapTableNames()
        {
            using (var run = Editor())
            {
                string blank = run.Screen();
                // The blank map's last tile is 35,23, so its grid is 36 by 24; the tile's label
                // shows its coordinates, a newline and state 0.
                Assert.Contains("\n    tile_35_23\n", blank);
                Assert.Contains("text=\"(35,23)\\n0\"", blank);
                Assert.Contains("CookPanel\n  BgPanel\n", blank);
                run.Do("tap MapEditorManager.LoadMap " + Map1(TestServer.Root), "wait 1");
                string map = run.Screen();
                // Map 1 has tile 27,15 but no tile 28,0, so loading replaced the blank grid with
                // one 28 tiles wide.
                Assert.Contains("\n    tile_27_15\n", map);
                Assert.DoesNotContain("tile_28_0", map);
                foreach (string cooker in new[] { "grill", "burger_board", "cola_machine", "diamond_counter", "bin" })
                    Assert.Equal(1, Count(map, cooker + "(Clone)"));
                Assert.Matches("BgPanel\\n\\s+Background", map);
            }
        }

        [Fact]
        public void ResizesTheGridPaintsTilesAndSetsTheDisplay()
        {
            using (var run = Editor())
            {
                string file = Path.Combine(run.Persistent, "map1.json");
                // With the Blocked brush a touch paints one tile and a drag from 4,1 to 8,1 paints
                // all five tiles between, each to state 1.
                run.Do("tap MapEditorManager.OnMapSizeChanged 10,6", "tap MapEditorManager.BrushTiles Blocked", "touch tile_2_3", "drag tile_4_1 tile_8_1",
                    "tap MapEditorManager.SaveMap " + file, "wait 1");
                string screen = run.Screen();
                // A 10 by 6 grid runs from 0 to 9 and 0 to 5, so 9,5 is the last tile and no x of
                // 10 or y of 6 exists.
                Assert.Contains("tile_9_5", screen);
                Assert.DoesNotContain("tile_10_", screen);
                Assert.DoesNotContain("tile_0_6", screen);
                foreach (string t in new[] { "2,3", "4,1", "5,1", "6,1", "7,1", "8,1" }) Assert.Contains("text=\"(" + t + ")\\n1\"", screen);
                Assert.Contains("text=\"(3,3)\\n0\"", screen);
                JsonElement map = Saved(file);
                Assert.Equal(10, map.GetProperty("mapWidth").GetInt32());
                Assert.Equal(6, map.GetProperty("mapHeight").GetInt32());
                var blocked = map.GetProperty("tiles").EnumerateArray().Where(t => t.GetProperty("state").GetInt32() == 1).Select(t => Tile(t.GetProperty("tile")));
                // OrderBy makes the file's tile order irrelevant; sorting as strings works here
                // because every x is a single digit.
                Assert.Equal(new[] { "2,3", "4,1", "5,1", "6,1", "7,1", "8,1" }, blocked.OrderBy(t => t));

                // SetTileActive false hides tiles and labels alike; turning it back on must
                // restore them with no exception in the log.
                run.Do("tap MapEditorManager.SetTileActive false");
                Assert.DoesNotContain("tile_", run.Screen());
                Assert.DoesNotContain("text=\"(", run.Screen());
                run.Do("tap MapEditorManager.SetTileActive true");
                Assert.Contains("tile_9_5", run.Screen());
                Assert.DoesNotContain("Exception", run.Log);
            }
        }

        [Fact]
        public void EditsAreasSpotsAndEntrancesDragsPrototypesAndDeletesAnArea()
        {
            using (var run = EditorWithMap1())
            {
                string file = Path.Combine(run.Persistent, "map1.json");
                run.Do("tap MapEditorManager.EditArea", "wait 0.1");
                string areas = run.Screen();
                Assert.Contains("area_2_label text=\"area 2\"", areas);
                Assert.Contains("area_2_service_0_label text=\"service 0\"", areas);
                run.Do("drag area_2 tile_9_13", "drag area_2_service_0 tile_9_10",
                    "tap MapEditorManager.EditPrepareArea", "wait 0.1", "drag prepare tile_14_8",
                    "tap MapEditorManager.EditCustomerArea", "wait 0.1", "drag dinner_1 tile_10_3");
                Assert.Contains("dinner_1_label text=\"dinner 1\"", run.Screen());
                // Customer mode shows dinner labels in place of the area labels.
                Assert.DoesNotContain("area_2_label", run.Screen());
                // Entrance 0's in and out tiles are set by touching a tile after each
                // EditCustomerInOut; DeleteArea 5 then removes area 5 together with the map's one
                // bin.
                run.Do("tap MapEditorManager.EditCustomerInOut 0 In", "touch tile_0_5", "tap MapEditorManager.EditCustomerInOut 0 Out", "touch tile_27_2",
                    "tap MapEditorManager.DeleteArea 5", "wait 0.1", "tap MapEditorManager.SaveMap " + file);
                string screen = run.Screen();
                Assert.DoesNotContain("dinner_1_label", screen);
                Assert.Equal(0, Count(screen, "bin(Clone)"));

                JsonElement map = Saved(file);
                JsonElement area2 = Area(map, 2);
                Assert.Equal("9,13", Tile(area2.GetProperty("p")));
                // The cooker stays where it stood: its offset takes up the move.
                Assert.Equal("-40,-40", area2.GetProperty("o").GetProperty("x").GetSingle() + "," + area2.GetProperty("o").GetProperty("y").GetSingle());
                Assert.Equal("9,10", Tile(area2.GetProperty("ses")[0]));
                Assert.Equal("14,8", Tile(map.GetProperty("prepare")));
                Assert.Equal("10,3", Tile(map.GetProperty("dinners")[1].GetProperty("p")));
                Assert.Equal("0,5", Tile(map.GetProperty("inouts")[0].GetProperty("i")));
                Assert.Equal("27,2", Tile(map.GetProperty("inouts")[0].GetProperty("o")));
                // Ids 1 to 4 remain in order, so area 5 is gone from the file as well.
                Assert.Equal(new[] { 1, 2, 3, 4 }, map.GetProperty("areas").EnumerateArray().Select(a => a.GetProperty("id").GetInt32()));
            }
        }

        // Saved over the map's file in its bundle (in a copy of the game's data), the layout loads back and is the
        // one the level plays.
        [Fact]
        public void TheSavedMapLoadsBackAndPlaysInALevel()
        {
            string root = Directory.CreateTempSubdirectory("game-root-").FullName;
            TestServer.CopyDir(Path.Combine(TestServer.Root, "Assets"), Path.Combine(root, "Assets"));
            // GAME_ROOT points the editor and the later game run at the copy, so saving over the
            // bundle file leaves TestServer.Root untouched; finally clears it and deletes the copy
            // even when an assertion fails.
            Environment.SetEnvironmentVariable("GAME_ROOT", root);
            try
            {
                using (var run = Editor())
                {
                    run.Do("tap MapEditorManager.LoadMap " + Map1(root), "wait 1", "tap MapEditorManager.BrushTiles Blocked", "touch tile_3_3",
                        "tap MapEditorManager.EditArea", "wait 0.1", "drag area_1 tile_2_12", "tap MapEditorManager.DeleteArea 3",
                        "tap MapEditorManager.SaveMap " + Map1(root));
                    Assert.Contains("save: success", run.Log);
                    // Resizing to 5 by 5 before loading again means tile 27,15 can only come back
                    // from the saved file.
                    run.Do("tap MapEditorManager.OnMapSizeChanged 5,5", "tap MapEditorManager.LoadMap " + Map1(root), "wait 1", "tap MapEditorManager.EditArea", "wait 0.1");
                    string screen = run.Screen();
                    Assert.Contains("tile_27_15", screen);
                    // Tile 3,3 painted Blocked reloads with state 1, and deleting area 3 took the
                    // cola machine while the grill stays.
                    Assert.Contains("text=\"(3,3)\\n1\"", screen);
                    Assert.Equal(0, Count(screen, "cola_machine(Clone)"));
                    Assert.Equal(1, Count(screen, "grill(Clone)"));
                    Assert.DoesNotContain("area_3_label", screen);
                    Assert.Equal("2,12", Tile(Area(Saved(Map1(root)), 1).GetProperty("p")));
                }
                using (var run = new GameRun())
                {
                    run.ToIsland().Do("touch Restaurant1(Clone)", "wait 2", "touch Item1", "wait 2", "touch Start");
                    string level = "";
                    // Polls up to 60 times at half-second waits, keeping the dump each Do returns,
                    // until OrderFrame shows; the level must then use the saved layout with no
                    // cola machine.
                    for (int i = 0; i < 60 && !level.Contains("OrderFrame"); i++) level = run.Do("wait 0.5", "screen");
                    Assert.Contains("OrderFrame", level);
                    Assert.Matches("CookPanel\\n\\s+grill\\(Clone\\)", level);
                    Assert.Contains("burger_board(Clone)", level);
                    Assert.DoesNotContain("cola_machine", level);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_ROOT", null);
                Directory.Delete(root, true);
            }
        }

        // Rules the editor rests on.

        [Fact]
        public void AFileTheMapTableDoesNotNameIsNotLoaded()
        {
            using (var run = Editor())
            {
                string file = Path.Combine(run.Persistent, "map9.json");
                File.Copy(Map1(TestServer.Root), file);
                run.Do("tap MapEditorManager.LoadMap " + file, "wait 1");
                Assert.Contains("map9.json NOT found in Map table", run.Log);
                // The blank grid stays and no cooker is placed when the file is refused.
                Assert.Contains("tile_35_23", run.Screen());
                Assert.DoesNotContain("grill(Clone)", run.Screen());
            }
        }

        [Fact]
        public void LoadingAgainLeavesOneCookerPerAreaAndAnAreaDeletedInAreaModeTakesItsPrototypesAlong()
        {
            using (var run = EditorWithMap1())
            {
                string file = Path.Combine(run.Persistent, "map1.json");
                run.Do("tap MapEditorManager.LoadMap " + Map1(TestServer.Root), "wait 1");
                string screen = run.Screen();
                // Loading map 1 a second time must not leave a second grill or background behind.
                Assert.Equal(1, Count(screen, "grill(Clone)"));
                Assert.Equal(1, Count(screen, "Background"));

                // The prototypes follow the areas left: area 4's stays area 4's.
                run.Do("tap MapEditorManager.EditArea", "wait 0.1", "tap MapEditorManager.DeleteArea 3", "wait 0.1", "drag area_4 tile_17_13",
                    "tap MapEditorManager.SaveMap " + file);
                Assert.DoesNotContain("area_3", run.Screen());
                JsonElement map = Saved(file);
                Assert.Equal("17,13", Tile(Area(map, 4).GetProperty("p")));
                // Area 5 keeps its place at 22,12 while area 4 moves.
                Assert.Equal("22,12", Tile(Area(map, 5).GetProperty("p")));
            }
        }
    }
}
