/*
 * Holds one building layout: up to ten plots of tiles, blocks with up to four side connections,
 * and socket coordinates. It saves these to JSON files and loads them back from the game data or
 * mod Buildings folder. Editing methods add or remove plot tiles, sockets and block connections,
 * while Offset and Rotate move every part together. After loading, Setup must run so that plots
 * know their building and each block maps its connections to the plots that contain them. A plot
 * number is an index into the fixed plots array, and -1 means no plot.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class Building
{
    private string name;
    public int sizeM;
    public int sizeN;
    
    /// <summary>
    /// Fixed at ten slots, and a plot number is used directly as the index, so AddPlotTileAt with a
    /// number of ten or more throws. Unused slots stay null.
    /// </summary>
    public Plot[] plots = new Plot[10];
    public List<Block> blocks = new List<Block>();
    public List<Coord> sockets = new List<Coord>();
    
    public Building()
    {
    }
    
    public void SetName(string name)
    {
        this.name = name;
    }
    
    public string GetName()
    {
        return name;
    }
    
    /// <summary>
    /// The file name comes from the argument, not from the stored name. JsonMapper writes only the
    /// public fields, so the private name is not in the file.
    /// </summary>
    public string Save(string name)
    {
        string buildingJson = JsonMapper.ToJson(this);
        File.WriteAllText(Backbone.GAME_DATA_PATH + "Buildings/" + name + ".data", buildingJson);
        Debug.Log("Building saved to position: " + name);
        return name;
    }
    
    /// <summary>
    /// With fullPath false, the argument is a bare building name that is turned into a path under
    /// the game data Buildings folder. Either way, the building's name is set to the path that was
    /// read. Returns null when the file is missing or the JSON cannot be mapped.
    /// </summary>
    public static Building Load(string name, bool fullPath)
    {
        if (!fullPath) {
            name = Backbone.GAME_DATA_PATH + "Buildings/" + name + ".data";
        }
        
        string buildingJson;
        
        try {
            buildingJson = File.ReadAllText(name);
        } catch (FileNotFoundException) {
            Debug.LogWarning("Warning: Could not load building with name: " + name);
            return null;
        }
        
        Building building;

        //Deserialize json
        try {
            building = JsonMapper.ToObject<Building>(buildingJson);
            building.SetName(name);
        } catch (JsonException) {
            Debug.LogWarning("Warning: Could not convert building json to POJO: " + name);
            return null;
        }
        
        return building;
    }
    
    public static List<Building> LoadAll()
    {
        string [] buildingPaths;
        
        // When a mod's Buildings folder exists, it replaces the base folder entirely; the two are
        // not merged.
        if (SingletonPrefab<Backbone>.instance.store.modPath != null && Directory.Exists(SingletonPrefab<Backbone>.instance.store.modPath + "Buildings/")) {
            buildingPaths = Directory.GetFiles(SingletonPrefab<Backbone>.instance.store.modPath + "Buildings/");
        } else {
            buildingPaths = Directory.GetFiles(Backbone.GAME_DATA_PATH  + "Buildings/");
        }
        
        List<Building> buildings = new List<Building>();
        
        foreach(string n in buildingPaths) {
            if (!n.EndsWith(".meta")) {
                // A failed load adds a null entry, so the returned list holds one element for each
                // non-meta file.
                buildings.Add(Load(n, true));
                Debug.Log(n + " loaded!");
            } else {
                Debug.Log("Ignoring meta file: " + n);
            }
        }
        
        return buildings;
    }
    
    //Called when we load an exiting building.
    public void Setup()
    {
        //Setup plots
        List<Coord> socketsCopy = sockets.GetRange(0, sockets.Count);
        // Plots are set up before blocks. Each block then links to its parent and finds, for each
        // side, the first plot whose tiles include that connection.
        foreach(Plot p in plots) {
            if (p != null) {
                p.Setup(this);
            }
        }
        
        //Setup blocks
        foreach(Block b in blocks) {
            b.Setup(this, plots);
        }
    }
    
    /// <summary>
    /// Marks every plot flagged as starting as purchased and returns the rounded x,z of the last
    /// one's center. With no starting plot the result is 0,0.
    /// </summary>
    public Coord PurchaseStartingPlot()
    {
        Vector3 center = Vector3.zero;
        
        foreach(Plot p in plots) {
            if (p != null && p.isStartingPlot) {
                p.purchased = true;
                center = p.GetCenter();
            }
        }
        
        return new Coord(Mathf.RoundToInt(center.x), Mathf.RoundToInt(center.z));
    }
    
    public void AddPlotTileAt(int m, int n, int plotNumber)
    {
        if (plots[plotNumber] == null) {
            plots[plotNumber] = new Plot();
        }
        
        plots[plotNumber].AddTileAt(m, n);
    }
    
    /// <summary>
    /// Besides removing the tile from whichever plot holds it, this clears any block connection
    /// slot whose coordinate equals m,n, even when no plot held the tile.
    /// </summary>
    public void RemovePlotTileAt(int m, int n)
    {
        int plotNumber = GetPlotNumberFromTile(m, n);
        
        if (plotNumber >= 0 && plots[plotNumber] != null) {
            plots[plotNumber].RemoveTileAt(m, n);
        }
        
        foreach(Block b in blocks) {
            for(int s = 0; s < 4; s++) {
                if (new Coord(m, n).Equals(b.connections[s])) {
                    b.connections[s] = null;
                }
            }
        }
    }
    
    public void AddSocketToBuildingAt(int m, int n)
    {
        Coord c = new Coord(m, n);
        
        if (!sockets.Contains(c)) {
            sockets.Add(c);
        }
    }
    
    public bool RemoveSocketAt(int m, int n)
    {
        Coord c = new Coord(m, n);
        return sockets.Remove(c);
    }
    
    public Coord SetBuildingConnection(int m, int n, int side)
    {
        if (blocks == null) {
            blocks = new List<Block>();
        }
        
        // Adding half a tile before the integer division rounds to the nearest tile index, so a
        // point at or past the middle of a tile maps to the next tile. This holds for non-negative
        // values, because the division truncates toward zero.
        Coord blockCoord = new Coord((m + MapEditor.TILE_SIZE / 2) / MapEditor.TILE_SIZE, (n + MapEditor.TILE_SIZE / 2) / MapEditor.TILE_SIZE); //Round to nearest tile
        
        Block block = null;
        Coord oldConnectionCoord = null;
        
        foreach(Block b in blocks) {
            if (b.pos.Equals(blockCoord)) {
                block = b;
                oldConnectionCoord = b.connections[side];
            }
        }
        
        if (block == null) {
            block = new Block();
            blocks.Add(block);
            block.pos = blockCoord;
        }
        
        block.connections[side] = new Coord(m, n);
        
        Debug.Log("Setting connection, block at " + block.pos + " side " + side + " at " + m + "," + n);
        
        // Null when the block was just created or that side had no connection before.
        return oldConnectionCoord;
    }
    
    public int GetPlotNumberFromTile(Coord c)
    {
        return GetPlotNumberFromTile(c.m, c.n);
    }
    
    public int GetPlotNumberFromTile(int m, int n)
    {
        int index = 0;
        
        foreach (Plot p in plots) {
            if (p != null && p.DoesContainTile(m, n)) {
                return index;
            }
            index++;
        }
        
        return -1;
    }
    
    public void CalculatePlotConnections()
    {
        for (int i = 0; i < plots.Length; i++) {
            if (plots[i] != null) {
                plots[i].CalculatePlotConnections(this, i);
            }
        }
    }
    
    /// <summary>
    /// dX and dZ are in tiles. Block positions move by them directly, while plot tiles, sockets and
    /// connection points are stored in world units and move by the tile size times them.
    /// </summary>
    public void Offset(int dX, int dZ)
    {
        foreach(Plot p in plots) {
            if (p != null) {
                p.Offset(dX * MapEditor.TILE_SIZE, dZ * MapEditor.TILE_SIZE);
            }
        }
        
        foreach(Coord c in sockets) {
            if (c != null) {
                c.m += dX * MapEditor.TILE_SIZE;
                c.n += dZ * MapEditor.TILE_SIZE;
            }
        }
        
        foreach(Block b in blocks) {
            b.Offset(dX, dZ);
        }
    }
    
    /// <summary>
    /// Rotates all coordinates about the origin around the Y axis and rounds them to integers, so
    /// angles that are not multiples of 90 give approximate positions.
    /// </summary>
    public void Rotate(int angle)
    {
        foreach(Plot p in plots) {
            if (p != null) {
                p.Rotate(angle);
            }
        }
        
        Vector3 vector;
        
        foreach(Coord c in sockets) {
            vector = new Vector3(c.m, 0, c.n);
            vector = Quaternion.Euler(0, angle, 0) * vector;
            c.m = Mathf.RoundToInt(vector.x);
            c.n = Mathf.RoundToInt(vector.z);
        }
        
        foreach(Block b in blocks) {
            b.Rotate(angle);
        }
    }
    
    public bool ContainsBlockAt(Coord coord)
    {
        foreach(Block b in blocks) {
            if (b.pos.Equals(coord)) {
                return true;
            }
        }
        
        return false;
    }
    
    public void SetStartingPlot(Coord coord)
    {
        foreach(Plot p in plots) {
            if (p != null) {
                p.isStartingPlot = false;
                if (p.DoesContainTile(coord)) {
                    p.isStartingPlot = true;
                    Debug.Log("Setting plot as starting plot");
                }
            }
        }
    }
    
    public void Paint()
    {
        int nColors = Tile.N_COLORS;
        int colorCount = Tile.RANDOM_COLOR_PAINTS.Count * nColors + Tile.RANDOM_PAINTS.Count;
        
        int randomColor = UnityEngine.Random.Range(0, colorCount);
        
        // randomColor first indexes the color paints, with nColors entries for each paint, and
        // then the plain paints. For example, with two color paints, three colors and one plain
        // paint there are seven choices: 4 gives paint 1 with color 1, and 6 gives plain paint 0
        // painted with color -1.
        if (randomColor < Tile.RANDOM_COLOR_PAINTS.Count * nColors) {
            int index = randomColor / nColors;
            int i = randomColor % nColors;
            
            string colorPaint = Tile.RANDOM_COLOR_PAINTS[index];
            
            foreach(Plot p in plots) {
                if (p != null) {
                    p.Paint(colorPaint, i);
                }
            }
        } else {
            string paint = Tile.RANDOM_PAINTS[randomColor - (Tile.RANDOM_COLOR_PAINTS.Count * nColors)];
            
            foreach(Plot p in plots) {
                if (p != null) {
                    p.Paint(paint, -1);
                }
            }
        }
        
    }
    
    public void SetNumberOfSockets(double numberOfSockets)
    {
        // numberOfSockets is a fraction of the current count. For example, 10 sockets and 0.25
        // give 2.5, which Math.Round rounds to even, so random sockets are removed until 2 remain.
        // A fraction of one or more removes nothing.
        int nSockets = (int) Math.Round(sockets.Count * numberOfSockets);
        
        while (sockets.Count > nSockets) {
            sockets.RemoveAt(UnityEngine.Random.Range(0, sockets.Count));
        }
    }
    
    /// <summary>
    /// Counts only plots that exist and have at least one tile.
    /// </summary>
    public int GetNumberOfPlots()
    {
        int n = 0;
        
        foreach(Plot p in plots) {
            if ((p != null) && (p.GetTileCoords() != null) && (p.GetTileCoords().Count > 0)) {
                n++;
            }
        }
        
        return n;
    }
    
    public bool IsAllPlotsPurchased()
    {
        foreach(Plot p in plots) {
            // Plots with no tiles are ignored, so a building with no tiled plots counts as fully
            // purchased.
            if ((p != null) && (p.GetTileCoords() != null) && (p.GetTileCoords().Count > 0) && !p.purchased) {
                return false;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// A block sits at a tile position, and connections holds one world-unit coordinate or null for
    /// each side 0 to 3. The parent building and plotByConnection are private, so they are not read
    /// from JSON and are filled by Setup.
    /// </summary>
    [Serializable]
    public class Block
    {
        public Coord pos;
        public Coord[] connections = new Coord[4];
        private Building building;
        private Plot[] plotByConnection = new Plot[4];
        
        public Block()
        {
        }
        
        public void Offset(int dX, int dZ)
        {
            pos.m += dX;
            pos.n += dZ;
            
            foreach(Coord c in connections) {
                if (c != null) {
                    c.m += dX * MapEditor.TILE_SIZE;
                    c.n += dZ * MapEditor.TILE_SIZE;
                }
            }
        }
        
        public void Rotate(int angle)
        {
            Vector3 vector = new Vector3(pos.m, 0, pos.n);
            vector = Quaternion.Euler(0, angle, 0) * vector;
            pos.m = Mathf.RoundToInt(vector.x);
            pos.n = Mathf.RoundToInt(vector.z);
            
            Coord[] newConnections = new Coord[4];
            
            for(int side = 0; side < 4; side++) {
                // Side s takes the connection that was on side s plus angle/90, wrapped into 0..3
                // by TWMath.mod. For angle 90, side 0 takes old side 1 and side 3 takes old side
                // 0. The Coord objects are rotated in place rather than copied.
                newConnections[side] = connections[TWMath.mod(side + angle/90, 4)];
                
                if (newConnections[side] != null) {
                    vector = new Vector3(newConnections[side].m, 0, newConnections[side].n);
                    vector = Quaternion.Euler(0, angle, 0) * vector;
                    newConnections[side].m = Mathf.RoundToInt(vector.x);
                    newConnections[side].n = Mathf.RoundToInt(vector.z);
                }
            }
            
            connections = newConnections;
        }
        
        public Building GetParent()
        {
            return building;
        }
        
        public Plot GetPlotByConnectionDirection(int d)
        {
            return plotByConnection[d];
        }
        
        public void Setup(Building parent, Plot[] plots)
        {
            building = parent;
            
            // For each side, the first non-null plot that contains that connection wins. Sides
            // with no connection or no matching plot stay null.
            for(int i = 0; i < 4; i++) {
                foreach(Plot p in plots) {
                    if (p != null && connections[i] != null && p.DoesContainTile(connections[i])) {
                        plotByConnection[i] = p;
                        break;
                    }
                }
            }
        }
    } //End of block class


} //End of building class
