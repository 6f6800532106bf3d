/*
 * Builds and holds a playable level. LoadGrid walks each building of a Map and creates its tiles,
 * sockets and walls. It then sizes the path finder to the tile bounds, joins neighbouring blocks
 * with connection tiles, and restores saved machines, belts, drugs and socket ingredients. Tiles,
 * walls, blocks, connection tiles and equipment sit in coordinate-keyed collections that the add
 * and remove methods keep in step with path finder walkability. Walls wait in newWalls and
 * updateWalls until SweepWalls runs, and each placed wall, belt or machine inside a building joins
 * that building's set, whose draw order InsertIntoRelayered recomputes on every insert.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


// Grid contains the grid data. It is singleton per level.

public class Grid : BigPharmaBase
{
    public static int MAX_ORDER_DISTANCE = 2;

    /// <summary>
    /// Created in LoadGrid, so AddToEquipment, RemoveFromEquipment and PurchasePlot can only run
    /// after the level is loaded.
    /// </summary>
    public BPPathFinderUtil pathFinder;
    /// <summary>
    /// Set by LoadGrid; the editor methods write their changes into map.buildings[0].
    /// </summary>
    public Map map;

    public List<Wall> walls = new List<Wall>();            // confirmed walls (in correct places)
    public List<Wall> newWalls = new List<Wall>();         // new walls not in confirmed object lists
    public List<Wall> updateWalls = new List<Wall>();      // walls to update
    /// <summary>
    /// Holds at most one wall per coordinate; AddWallAt reuses an existing entry rather than
    /// creating a second wall there, and LoadGrid hangs restored SocketTile objects on these walls.
    /// </summary>
    public SparseCollections.Sparse2DMatrix<int, int, Wall> wallMatrix = new SparseCollections.Sparse2DMatrix<int, int, Wall>();

    public SparseCollections.Sparse2DMatrix<int, int, Tile> tiles = new SparseCollections.Sparse2DMatrix<int, int, Tile>();
    /// <summary>
    /// AddBeltAt and AddMachineAt refuse any coordinate already present here, and the socket
    /// restore in LoadGrid reads Socket objects back from it.
    /// </summary>
    public NullDictionary<Coord, Equipment> equipment = new NullDictionary<Coord, Equipment>();
    public SparseCollections.Sparse2DMatrix<int, int, Building.Block> blocks = new SparseCollections.Sparse2DMatrix<int, int, Building.Block>();
    public SparseCollections.Sparse2DMatrix<int, int, ConnectionTile> connectionTiles = new SparseCollections.Sparse2DMatrix<int, int, ConnectionTile>();

    /// <summary>
    /// One draw-order set per building, rebuilt in LoadGrid; GetRelayeredListForCoord picks the set
    /// for a tile coordinate.
    /// </summary>
    Dictionary<Building, HashSet<Relayered>> relayeredByBuilding;
    /// <summary>
    /// Buttons for plots that can be bought; UpdatePlotButtonCosts reprices every entry.
    /// </summary>
    public List<PlotButton> plotButtons = new List<PlotButton>();
    /// <summary>
    /// Bounds of all tile coordinates passed to AddTileAt; the first tile replaces these start
    /// values when its coordinates lie between -99 and 99, and LoadGrid sizes the path finder from
    /// them.
    /// </summary>
    public int minTileM = 99;
    public int minTileN = 99;
    public int maxTileM = -99;
    public int maxTileN = -99;


    /// <summary>
    /// Must run once per level before anything that touches pathFinder or relayeredByBuilding,
    /// since both are created here. For each building it makes tiles, then sockets, then walls
    /// around that building's tiles, then attaches socket tiles to walls, and finally sweeps, so
    /// each sweep only handles walls created for one building. In editor mode it tints tiles by
    /// plot, draws block connections and skips walls.
    /// </summary>
    public void LoadGrid(Map map)
    {
        this.map = map;
        relayeredByBuilding = new Dictionary<Building, HashSet<Relayered>>();
        // Counts every plot, null or empty ones included, and is not reset between buildings, so
        // an editor colour number follows the plot's position across the whole map.
        int plotIndex = 0;
        List<SocketTile> sockets = new List<SocketTile>();
        // This local list shadows the tiles field, so inside LoadGrid the field is only reached
        // through AddTileAt.
        List<Tile> tiles = new List<Tile>();
        foreach (Building building in map.buildings)
        {
            tiles.Clear();
            sockets.Clear();
            relayeredByBuilding[building] = new HashSet<Relayered>();
          
            if (building.blocks != null)
            {
                foreach (var block in building.blocks)
                {
                    // Blocks are stored under their own pos, which the connection pass below scans
                    // over the map's sizeX by sizeZ range.
                    blocks[block.pos.m, block.pos.n] = block;
                }
            }

            foreach (Plot plot in building.plots)
            {
                   
                if (plot != null && plot.tiles.Count > 0)
                {
                    foreach (TileInfo tile in plot.GetTileCoords())
                    {
                        if (!BigPharmaBase.backbone.currentGame.isMapEditor)
                        {
                            tiles.Add(AddTileAt(tile.m, tile.n,
                                plot.purchased, plot, tile.p, tile.c));
                        }
                        else
                        {
                            AddPlotTileAt(tile.m, tile.n, plotIndex, loading: true);
                        }
                    }
                    // Only purchased plots offer buttons for their neighbours; CreatePlotButton
                    // skips neighbours that are purchased or already have a button, so a plot
                    // touching several purchased plots gets one button.
                    if (plot.purchased && !BigPharmaBase.backbone.currentGame.isMapEditor)
                    {
                        foreach (Plot p in plot.GetConnectedPlots())
                        {
                            CreatePlotButton(p);
                        }
                    }
                }
                plotIndex++;
            }
            if (BigPharmaBase.backbone.currentGame.isMapEditor)
            {
                if (building.blocks != null)
                {
                    foreach (var block in building.blocks)
                    {
                        for (int i = 0; i < block.connections.Length; i++)
                        {
                            Coord conn = block.connections[i];
                            if (conn != null)
                            {
                                // Each stored block connection is repainted with its side's
                                // colour.
                                SetBuildingConnection(conn.m, conn.n, i);
                            }
                        }
                    }
                }
            }

            foreach (Coord socketCoord in building.sockets)
            {
                if (!BigPharmaBase.backbone.currentGame.isMapEditor)
                {
                    int angle = GetSocketAngle(socketCoord.m, socketCoord.n);
                    // A socket with no neighbouring tile gets -1 and is left out, so it gets no
                    // SocketTile.
                    if (angle >= 0)
                    {
                        sockets.Add(AddSocketAt(socketCoord.m, socketCoord.n, angle));
                    }
                }
                else
                {
                    AddSocketEditor(socketCoord.m, socketCoord.n);
                }
            }

            if (!BigPharmaBase.backbone.currentGame.isMapEditor)
            {
                // create all walls
                foreach (Tile tile in tiles)
                {
                    tile.CreateOrUpdateWalls();
                }
            }

            if (!BigPharmaBase.backbone.currentGame.isMapEditor)
            {
                // restore socket tile accessibility in wall matrix
                foreach (SocketTile socket in sockets)
                {
                    // Needs a wall entry at the socket's coordinate, which is why this runs after
                    // the wall creation loop above.
                    wallMatrix[socket.m, socket.n].socketTile = socket;
                }
            }
            // note: walls are added to a list and not the Sparse2DMatrix so they will not overwrite wall sprites after loading,
            // done so that sprites are updated only when walls are added
            SweepWalls();
        }


        // One spare cell on every side of the tile bounds: tiles spanning m 0 to 9 give a width of
        // 9 - 0 + 3 = 12 with origin -1, covering m -1 to 10.
        pathFinder = new BPPathFinderUtil(this, maxTileM - minTileM + 3, maxTileN - minTileN + 3,
            minTileM - 1, minTileN - 1);


        // Each pair of adjacent blocks with different parents is met twice, once from each block;
        // AddConnection only builds for sides 0 and 1 and returns on the other two, so each pair
        // is joined once.
        if (!BigPharmaBase.backbone.currentGame.isMapEditor)
        {
            // connect all blocks
            for (int m = 0; m < map.sizeX; m++)
            {
                for (int n = 0; n < map.sizeZ; n++)
                {
                    Building.Block block = blocks[m, n];
                    if (block != null)
                    {
                        for (int i = 0; i < TWMath.adjacents.Length; i++)
                        {
                            Coord c = TWMath.adjacents[i] + block.pos;
                            Building.Block otherBlock = blocks[c.m, c.n];
                            if (otherBlock != null && block.GetParent() != otherBlock.GetParent())
                            {
                                AddConnection(block, otherBlock, i);
                            }
                        }
                    }
                }
            }
        }
        
        
        if (map.machines != null)
        {
            foreach (Map.MachineInstance mjson in map.machines)
            {

                // playOnBuild is false, so no construction steam; a null result means the
                // coordinate was already occupied, and that saved machine is dropped with its
                // drugs.
                Machine m = AddMachineAt(mjson.m, mjson.n,
                    BigPharmaBase.backbone.store.equipmentSpecsById[mjson.id],
                    mjson.angle, false);
                if (m == null)
                {
                    continue;
                }

                // Saved drugs name their IO tile by index into this list. A drug's position is the
                // machine coordinate plus that IO tile's offset, so a machine at (10, 4) with an
                // IO tile at (1, -1) puts its drug at (11, 0, 3).
                List<IOTile> ioTiles = m.equipmentSpec.GetIOTilesBuild(m);

                // Finished drug data and the old input and output entries are restored as plain
                // DrugData, while new inputs and outputs get Drug objects from the drug manager.
                if (mjson.finalDrugData != null)
                {
                    foreach (Map.DrugInstance drug in mjson.finalDrugData)
                    {
                        m.finalDrugData.Add(CreateDrugDataFromJson(drug));
                    }
                }

                if (mjson.newInputDrugs != null)
                {
                    foreach (Map.DrugInstance drug in mjson.newInputDrugs)
                    {
                        IOTile io = ioTiles[drug.ioTileNumber];
                        Drug d = CreateDrugFromJson(drug);
                        d.transform.position = new Vector3(mjson.m + io.m, 0f, mjson.n + io.n);
                        m.GetNewInputDrugs()[io] = d;
                    }
                }
                if (mjson.outputDrugs != null)
                {
                    foreach (Map.DrugInstance drug in mjson.outputDrugs)
                    {
                        IOTile io = ioTiles[drug.ioTileNumber];
                        Drug d = CreateDrugFromJson(drug);
                        d.transform.position = new Vector3(mjson.m + io.m, 0f, mjson.n + io.n);
                        m.outputDrugs[io] = d;
                    }
                }
                if (mjson.oldInputDrugs != null)
                {
                    foreach (Map.DrugInstance drug in mjson.oldInputDrugs)
                    {
                        m.GetOldInputDrugs()[ioTiles[drug.ioTileNumber]] = CreateDrugDataFromJson(drug);
                    }
                }
                if (mjson.oldOutputDrugs != null)
                {
                    foreach (Map.DrugInstance drug in mjson.oldOutputDrugs)
                    {
                        m.oldOutputDrugs[ioTiles[drug.ioTileNumber]] =
                            CreateDrugDataFromJson(drug);
                    }
                }
                m.activeHistory.AddRange(mjson.activeHistory);
                m.inputsSwapped = mjson.inputsSwapped;

                if (mjson.swapPositions != null)
                {
                    m.swapPositions = mjson.swapPositions;
                }

                m.dropdownValue = mjson.sequencerConc;
                // Enum.Parse needs the saved text to match a Machine.State name exactly and throws
                // otherwise.
                m.state = (Machine.State)Enum.Parse(typeof(Machine.State), mjson.state);
                m.finishOnTickNumber = mjson.finishOnTickNumber;
            }
        }

        if (map.belts != null)
        {
            foreach (Map.BeltInstance bjson in map.belts)
            {
                // The saved instance is passed so T and C belts can restore their lastInput,
                // nextInput, lastOutput and nextOutput values.
                Belt b = AddBeltAt(bjson.m, bjson.n,
                    BigPharmaBase.backbone.store.equipmentSpecsById[bjson.id],
                    bjson.angle, false, bjson, bjson.c);
                if (b == null)
                {
                    continue;
                }

                if (bjson.outputDrug != null)
                {
                    Drug bd = CreateDrugFromJson(bjson.outputDrug);
                    bd.transform.position = new Vector3(bjson.m, 0f, bjson.n);
                    b.outputDrug = bd;
                }
                if (bjson.inputDrug != null)
                {
                    Drug bd = CreateDrugFromJson(bjson.inputDrug);
                    bd.transform.position = new Vector3(bjson.m, 0f, bjson.n);
                    b.inputDrug = bd;
                    // inputDrug and oldInputDrug both point to the same restored Drug object.
                    b.oldInputDrug = bd;
                }
            }
        }

        if (map.sockets != null)
        {
            foreach (Map.SocketInstance sjson in map.sockets)
            {
                // Sockets are looked up through the equipment collection by coordinate and given
                // the imported ingredient with the saved number.
                Socket s = (Socket)equipment[new Coord(sjson.m, sjson.n)];
                s.SetDrugSpec(BigPharmaBase.backbone.currentGame.ingredientsByNumber[sjson.importIngredientNumber], false);
            }
        }
        Debug.Log("Number of gameobjects = " + FindObjectsOfType<GameObject>().Length);

    }

    // helper function to pass json file reading to the drug data
    Drug CreateDrugFromJson(Map.DrugInstance json)
    {
        // The Drug comes from the drug manager and only receives its data here; callers set its
        // position.
        Drug d = BigPharmaBase.backbone.gameScene.drugManager.GetDrug();
        d.data = CreateDrugDataFromJson(json);
        return d;
    }

    // helper function to pass json file reading to the drug data
    DrugData CreateDrugDataFromJson(Map.DrugInstance json)
    {
        // Four effect slots; a null id is skipped, and an id missing from the store leaves its
        // slot null instead of stopping the load.
        Effect[] effects = new Effect[4];
        for (int i = 0; i < json.effectIds.Length; i++)
        {
            if (json.effectIds[i] != null)
            {
                try
                {
                    effects[i] = BigPharmaBase.backbone.store.allEffects[json.effectIds[i]];
                }
                catch (KeyNotFoundException)
                {
                }   
            }
        }
        return new DrugData(effects,
            Drug.TYPE_FROM_NAME[json.type],
            json.concentration,
            json.rawCost,
            json.processCost,
            json.nPacked);
    }

    // this function registers plot buttons as able to be created
    private void CreatePlotButton(Plot p)
    {
        // Marking the plot stops the button from being created again when further neighbouring
        // plots are bought.
        if (!p.IsPlotButtonCreated() && !p.purchased)
        {
            PlotButton pb = BigPharmaBase.backbone.CreatePlotButton();
            pb.transform.position = p.GetCenter();
            pb.Setup(p);
            p.SetPlotButtonCreated();
            plotButtons.Add(pb);
        }
    }

    // helper function to set the angle of a socket when loading
    private int GetSocketAngle(int m, int n)
    {
        // Returns the direction opposite the first adjacent coordinate that holds a tile: a tile
        // found at adjacents[1] gives ((1 + 2) % 4) * 90 = 270. Returns -1, and logs an error,
        // when no neighbour has a tile.
        Coord c = new Coord(m, n);
        int i = 0;
        foreach (Coord a in TWMath.adjacents)
        {
            Coord b = c + a;
            if (tiles[b.m, b.n] != null)
            {
                return ((i + 2) % 4) * 90;
            }
            i++;
        }
        Debug.LogError("Socket is not next to any adjacent walls");
        return -1;
    }

    // ------------------------ Map Editor Methods --------------------------

    // used by map editor only

    #region MapEditor

    public void AddPlotTileAt(int m, int n, int plotNumber, bool loading = false)
    {
        // Editor tiles always count as purchased, have no plot and use the first paint with colour
        // number 0, then are tinted by plot number. The first building is only updated when not
        // loading, because during loading the tile already comes from it.
        Tile t = AddTileAt(m, n, true, null, Tile.RANDOM_COLOR_PAINTS[0], 0);
        t.sprite.color = EditorTool.COLOR_FROM_NUMBER[plotNumber];

        if (!loading)
        {
            map.buildings[0].AddPlotTileAt(m, n, plotNumber);
        }
    }

    public Tile AddTileAt(int m, int n, bool purchased, Plot plot, string paint, int cNumber)
    {

        Tile tile = BigPharmaBase.backbone.CreateTile();
        tile.transform.position = new Vector3(m, 0f, n);
        // Stores the tile at (m, n) in the tiles matrix; the bounds below are the ones LoadGrid
        // uses to size the path finder.
        tiles[m, n] = tile;
        tile.SetUp(m, n);
        tile.Paint(paint, cNumber, false);
        tile.isPurchased = purchased;
        tile.plot = plot;

        minTileM = Mathf.Min(minTileM, m);
        maxTileM = Mathf.Max(maxTileM, m);
        minTileN = Mathf.Min(minTileN, n);
        maxTileN = Mathf.Max(maxTileN, n);
        return tile;
    }

    /// <summary>
    /// Deletes any equipment on the tile through the backbone before clearing the slot and
    /// destroying the tile object; the min and max bounds are not shrunk.
    /// </summary>
    public void RemovePlotTileAt(int m, int n)
    {
        Tile tile = tiles[m, n];
        if (tile.equipment != null)
        {
            BigPharmaBase.backbone.DeleteEquipment(tile.equipment);
        }
        tiles[m, n] = null;
        Destroy(tile.gameObject);
        map.buildings[0].RemovePlotTileAt(m, n);
    }

    public void AddSocketEditor(int m, int n)
    {
        // The angle is taken from neighbouring tiles, so the tiles next to a socket have to be
        // placed first.
        AddSocketAt(m, n, GetSocketAngle(m, n));
        map.buildings[0].AddSocketToBuildingAt(m, n);
    }

    // used by map editor only
    public bool RemoveSocketEditor(int m, int n)
    {
        // Scans every Socket in the scene and matches positions exactly; every match is removed,
        // and the return value is whatever the first building reports from its own socket list.
        Socket[] sockets = FindObjectsOfType<Socket>();
        foreach (Socket s in sockets)
        {
            if (s.transform.position == new Vector3(m, 0f, n))
            {
                s.drugButton.worldButton.OnRemove();
                Destroy(s.gameObject);
            }
        }

        return map.buildings[0].RemoveSocketAt(m, n);
    }

    // used by the map editor only
    public void SetBuildingConnection(int m, int n, int side)
    {
        // Tints the tile with its side's colour; when the building returns another coordinate,
        // that tile is tinted back to its plot colour unless it is the same tile.
        Tile t = tiles[m, n];
        if (t != null)
        {
            t.sprite.color = EditorTool.CONNECTION_COLOR_FROM_SIDE[side];
            Coord c = map.buildings[0].SetBuildingConnection(m, n, side);
            if (c != null)
            {
                Tile otherTile = tiles[c.m, c.n];
                if (otherTile != null && otherTile != t)
                {
                    otherTile.sprite.color = EditorTool.COLOR_FROM_NUMBER[map.buildings[0].GetPlotNumberFromTile(c.m, c.n)];
                }
            }

        }
    }

    public void SetStartingPlot(int m, int n)
    {
        map.buildings[0].SetStartingPlot(new Coord(m, n));
    }

    #endregion

    /// <summary>
    /// Lays a path of connection tiles between the connection points of two adjacent blocks, split
    /// at the midline between them.
    /// </summary>
    private void AddConnection(Building.Block block, Building.Block otherBlock, int side)
    {
        // Sides i and (i + 2) % 4 are opposite, so this is the other block's facing side.
        int sideOtherBlock = (side + 2) % 4;
        int mCut = 0;
        int nCut = 0;
        ConnectionTile ct;
        List<ConnectionTile> cts = new List<ConnectionTile>();

        // Only sides 0 and 1 build anything. A zero in mCut or nCut marks the axis that has no
        // cut.
        if (side == 0)
        {
            // mCut is the division of the two blocks, given tile width
            mCut = block.pos.m * MapEditor.TILE_SIZE + MapEditor.TILE_SIZE / 2;
        }
        else if (side == 1)
        {
            // nCut is the division of the two blocks, given tile width
            nCut = block.pos.n * MapEditor.TILE_SIZE + MapEditor.TILE_SIZE / 2;
        }
        else {
            return;
        }
        
        int m;
        int n;
        // Path ends lie one step outside each block's connection tile in the direction of its
        // side; the min and max give the range the path spans on each axis.
        int mMin = Mathf.Min(block.connections[side].m + TWMath.adjacents[side].m, otherBlock.connections[sideOtherBlock].m + TWMath.adjacents[sideOtherBlock].m);
        int mMax = Mathf.Max(block.connections[side].m + TWMath.adjacents[side].m, otherBlock.connections[sideOtherBlock].m + TWMath.adjacents[sideOtherBlock].m);
        int nMin = Mathf.Min(block.connections[side].n + TWMath.adjacents[side].n, otherBlock.connections[sideOtherBlock].n + TWMath.adjacents[sideOtherBlock].n);
        int nMax = Mathf.Max(block.connections[side].n + TWMath.adjacents[side].n, otherBlock.connections[sideOtherBlock].n + TWMath.adjacents[sideOtherBlock].n);
        // This run walks along m. Before mCut it stays on the first block's connection n and from
        // mCut on it uses the other block's n; with no m cut it keeps to nCut. For a TILE_SIZE of
        // 10 and a block at m 2, mCut is 25, so m 23 and 24 use the first block's n and m 25
        // onward the other's.
        for (m = mMin; m <= mMax; m++)
        {
            // add in n to temp grid
            if (mCut != 0)
            {
                if (m < mCut)
                {
                    n = block.connections[side].n;
                }
                else
                {
                    n = otherBlock.connections[sideOtherBlock].n;
                }
            }
            else {
                n = nCut;
            }

            // Cells that already hold a connection tile are left as they are and not added to the
            // update list.
            if (connectionTiles[m, n] == null)
            {
                ct = BigPharmaBase.backbone.CreateConnectionTile();
                ct.transform.position = new Vector3(m, 0f, n);
                ct.SetUp(m, n);
                connectionTiles[m, n] = ct;
                cts.Add(ct);
            }
        }

        // This run walks along n and fills the jog between the two rows at the cut, so together
        // the two runs form a Z-shaped path, or a straight one when both ends share a row.
        for (n = nMin; n <= nMax; n++)
        {
            // add in m to temp grid
            if (nCut != 0)
            {
                if (n < nCut)
                {
                    m = block.connections[side].m;
                }
                else
                {
                    m = otherBlock.connections[sideOtherBlock].m;
                }
            }
            else
            {
                m = mCut;
            }

            if (connectionTiles[m, n] == null)
            {
                ct = BigPharmaBase.backbone.CreateConnectionTile();
                ct.transform.position = new Vector3(m, 0f, n);
                ct.SetUp(m, n);
                connectionTiles[m, n] = ct;
                cts.Add(ct);
            }
        }

        // Sprites are updated only once both runs are placed, and only for tiles created in this
        // call.
        foreach (ConnectionTile conn in cts)
        {
            conn.UpdateSprite();
        }
    }


    private void SweepWalls()
    {
        // add new walls to confirmed wall list 
        if (newWalls.Count > 0)
        {
            // All new walls go into the set of the building that holds the first new wall, so
            // walls should be swept one building at a time, as LoadGrid does.
            InsertIntoRelayered(newWalls.ToArray(), GetRelayeredListForCoord(newWalls[0].coord));
            walls.AddRange(newWalls);
            newWalls.Clear();
        }
        if (updateWalls.Count > 0)
        {
            foreach (Wall w in updateWalls)
            {
                w.UpdateSprite();
            }
            updateWalls.Clear();
        }

    }

    /// <summary>
    /// Creates a wall only if the coordinate has none, queueing it in newWalls; every wall touched
    /// here is queued once in updateWalls. Neither takes effect until SweepWalls runs.
    /// </summary>
    public void AddWallAt(int m, int n)
    {
        Wall w;
        if (wallMatrix[m, n] == null)
        {
            w = BigPharmaBase.backbone.CreateWall();
            newWalls.Add(w);
            w.transform.position = new Vector3(m, 0f, n);
            wallMatrix[m, n] = w;
            w.Setup(m, n);
        }
        else
        {
            w = wallMatrix[m, n];
        }
        if (!updateWalls.Contains(w))
        {
            updateWalls.Add(w);
        }
    }

    /// <summary>
    /// Refuses an occupied coordinate and returns null. T-belt and C-belt specs build a TBelt,
    /// which gets its saved input and output values when a saved instance is given.
    /// </summary>
    public Belt AddBeltAt(int m, int n, EquipmentSpec spec, int angle,
        bool playOnBuild, Map.BeltInstance saved, int cNumber)
    {
        if (equipment.ContainsKey(new Coord(m, n)))
        {
            Debug.LogWarning("Warning: Tried to add belt where there was already a piece of equipment.");
            return null;
        }

        Belt b;
        TBelt lastTBelt = null;
        if (spec == BigPharmaBase.backbone.store.tBeltEquipmentSpec ||
            spec == BigPharmaBase.backbone.store.cBeltEquipmentSpec)
        {
            lastTBelt = BigPharmaBase.backbone.CreateTBelt();
            b = lastTBelt;
            if (saved != null)
            {
                lastTBelt.lastInput = saved.lastInput;
                lastTBelt.nextInput = saved.nextInput;
                lastTBelt.lastOutput = saved.lastOutput;
                lastTBelt.nextOutput = saved.nextOutput;
            }
        }
        else
        {
            b = BigPharmaBase.backbone.CreateBelt();
        }

        b.cNumber = cNumber; //needed for junctions
        b.transform.position = new Vector3(m, 0f, n);
        b.setTypeAndAngle(spec, angle, playOnBuild);
        // masterTile is null where no tile exists at (m, n).
        b.masterTile = tiles[m, n];
        if (lastTBelt != null)
        {
            lastTBelt.Init();//needed to corectly setup side IO
        }

        if (playOnBuild)
        {
            b.CreateConstructionSteam();
        }
        b.CreateLayers();

        // Joins the building's draw-order set last, after its layers exist; outside every building
        // the set is null and the belt is not layered.
        InsertIntoRelayered(b, GetRelayeredListForCoord(m, n));
        return b;
    }

    public Belt AddBeltAt(Equipment.BuildSpec b)
    {
        return AddBeltAt(b.m, b.n, b.spec, b.angle, true, null, 0);
    }

    /// <summary>
    /// Refuses an occupied coordinate and returns null. IO tiles are cached only after the master
    /// tile is set, and adjacent belts are told about the machine only after it has joined its
    /// building's draw-order set.
    /// </summary>
    public Machine AddMachineAt(int m, int n, EquipmentSpec spec, int angle, bool playOnBuild)
    {
        if (equipment.ContainsKey(new Coord(m, n)))
        {
            Debug.LogWarning("Warning: Tried to add machine where there was already a piece of equipment.");
            return null;
        }

        Machine ma = BigPharmaBase.backbone.CreateMachine();
        ma.transform.position = new Vector3(m, 0f, n);
        ma.setTypeAndAngle(spec, angle, playOnBuild);
        ma.masterTile = tiles[m, n];
        ma.CacheIOTiles();
        if (playOnBuild)
        {
            ma.CreateConstructionSteam();
        }
        ma.CreateLayers();

        InsertIntoRelayered(ma, GetRelayeredListForCoord(m, n));
        ma.TellAdjacentBelts();

        return ma;
    }

    public void AddMachineAt(Equipment.BuildSpec machineSpec)
    {
        AddMachineAt(machineSpec.m, machineSpec.n, machineSpec.spec, machineSpec.angle, true);
    }

    /// <summary>
    /// Only creates and places the SocketTile; it is not entered into tiles, equipment or the wall
    /// matrix here.
    /// </summary>
    public SocketTile AddSocketAt(int m, int n, int angle)
    {
        SocketTile socket = BigPharmaBase.backbone.CreateSocket();
        socket.transform.position = new Vector3(m, 0f, n);
        socket.m = m;
        socket.n = n;
        socket.angle = angle;
        return socket;
    }

    /// <summary>
    /// Marks the cell unwalkable only where a tile exists, while RemoveFromEquipment marks it
    /// walkable in every case.
    /// </summary>
    public void AddToEquipment(Equipment e, Coord c)
    {
        equipment[c] = e;
        if (tiles[c.m, c.n] != null)
        {
            pathFinder.SetWalkable(c, false);
        }
    }

    public void RemoveFromEquipment(Coord c)
    {
        equipment.Remove(c);
        pathFinder.SetWalkable(c, true);
    }

    /// <summary>
    /// Clears the equipment from every tile it covers, and from the dictionary and path finder,
    /// before calling OnRemove.
    /// </summary>
    public void DeleteEquipment(Equipment e)
    {
        List<Tile> tiles = e.GetTiles();
        foreach (Tile tile in tiles)
        {
            tile.equipment = null;
            RemoveFromEquipment(new Coord(tile.m, tile.n));
        }
        e.OnRemove();
    }

    /// <summary>
    /// Copies the matrix values into a new list, so callers can change the list without touching
    /// the matrix.
    /// </summary>
    public List<Tile> GetTileList()
    {
        List<Tile> tileList = new List<Tile>();
        foreach (Tile tile in tiles.Values)
        {
            tileList.Add(tile);
        }
        return tileList;
    }

    /// <summary>
    /// First pass marks each plot tile purchased and walkable and removes any wall standing on it.
    /// </summary>
    public void PurchasePlot(Plot plot)
    {
        plot.purchased = true;
        Tile tile;
        foreach (TileInfo tileInfo in plot.GetTileCoords())
        {
            tile = tiles[tileInfo.m, tileInfo.n];
            tile.isPurchased = true;
            pathFinder.SetWalkable(tileInfo.m, tileInfo.n, true);
            Wall w = wallMatrix[tileInfo.m, tileInfo.n];
            if (w != null)
            {
                BigPharmaBase.backbone.RemoveWall(w);
            }
        }
        // Walls are rebuilt only after every tile of the plot is marked purchased, then swept
        // together.
        foreach (TileInfo tileInfo in plot.GetTileCoords())
        {
            tile = tiles[tileInfo.m, tileInfo.n];
            tile.CreateOrUpdateWalls();
        }
        SweepWalls();
        // The next plot cost is raised before existing buttons recalculate, so their prices
        // reflect this purchase.
        BigPharmaBase.backbone.currentGame.gameSettings.nextPlotCost = 
            Plot.IncreaseCost(BigPharmaBase.backbone.currentGame.gameSettings.nextPlotCost);

        UpdatePlotButtonCosts();

        foreach (Plot p in plot.GetConnectedPlots())
        {
            CreatePlotButton(p);
        }

        BPSteamWorks.CheckBoughtEveryPlot3x3OrBigger();
    }

    public void UpdatePlotButtonCosts(bool animate = true)
    {
        foreach (PlotButton pb in plotButtons)
        {
            pb.CalculateCostOfPlot(animate);
        }
    }

    /// <summary>
    /// Wraps a single object in an array for the array overload.
    /// </summary>
    public void InsertIntoRelayered(Relayered rToInsert, HashSet<Relayered> relayeredObjects)
    {
        InsertIntoRelayered(new Relayered[] { rToInsert }, relayeredObjects);
    }
    /// <summary>
    /// Searches every building's set, removes the object wherever it appears and clears its
    /// references.
    /// </summary>
    public void RemoveFromRelayered(Relayered r)
    {
        foreach (var rList in relayeredByBuilding.Values)
        {
            if (rList.Contains(r))
            {
                rList.Remove(r);
                r.GetRelayeredInfo().RemoveReferences();
            }
        }
    }
    /// <summary>
    /// Turns a tile coordinate into a block coordinate by rounding to the nearest block: for a
    /// TILE_SIZE of 10, m 14 gives 19 / 10 = 1 and m 15 gives 20 / 10 = 2. Returns null outside
    /// every building, which the insert treats as doing nothing, and creates an empty set for a
    /// building not yet in the dictionary.
    /// </summary>
    public HashSet<Relayered> GetRelayeredListForCoord(int m, int n)
    {
        int bm = (m + MapEditor.TILE_SIZE / 2) / MapEditor.TILE_SIZE;
        int bn = (n + MapEditor.TILE_SIZE / 2) / MapEditor.TILE_SIZE;
        Building b = map.GetBuildingByCoord(new Coord(bm, bn));
        if (b == null)
        {
            Debug.Log("bm = " + bm);
            Debug.Log("bn = " + bn);
            Debug.LogWarning("Relayered to insert is outside realms of building, " + m + "," + n);
            return null;
        }
        if (relayeredByBuilding.ContainsKey(b))
        {
            return relayeredByBuilding[b];
        }
        else
        {
            HashSet<Relayered> set = new HashSet<Relayered>();
            relayeredByBuilding[b] = set;
            return set;
        }
    }
    public HashSet<Relayered> GetRelayeredListForCoord(Coord c)
    {
        return GetRelayeredListForCoord(c.m, c.n);
    }
    /// <summary>
    /// Each insert compares the new objects with every member and then re-sorts the whole set, so
    /// its cost grows with the number of objects in the building.
    /// </summary>
    public void InsertIntoRelayered(Relayered[] rToInserts, HashSet<Relayered> relayeredObjects)
    {
        if (relayeredObjects == null)
        {
            return;
        }

        foreach (Relayered rToInsert in rToInserts)
        {
            // An object already in the set is taken out and its old references cleared before it
            // is compared again, so reinserting replaces it.
            if (relayeredObjects.Contains(rToInsert))
            {
                relayeredObjects.Remove(rToInsert);
                rToInsert.GetRelayeredInfo().RemoveReferences();
            }
            RelayeredInfo rToInsertInfo = new RelayeredInfo(rToInsert);
            rToInsert.AssignRelayeredInfo(rToInsertInfo);
            foreach (Relayered r in relayeredObjects)
            {
                //don't need order result so don't waste time saving it
                rToInsertInfo.CompareTo(r);
            }
            relayeredObjects.Add(rToInsert);
        }
        //find all parents 
        List<Relayered> root = new List<Relayered>();
        // Objects whose SetParentCounter returns true start the root list.
        foreach (Relayered r in relayeredObjects)
        {
            RelayeredInfo info = r.GetRelayeredInfo();
            if (info.SetParentCounter())
            {
                root.Add(r);
            }
        }
        //go over all parents and kids and start setting layers

        //add all items sorted in the list
        List<Relayered> sorted = new List<Relayered>();
        // The count is read again on each pass, so any entries CycleChildren appends to root are
        // visited in this same loop.
        for (int i = 0; i < root.Count; i++)
        {
            Relayered r = root[i];
            sorted.Add(r);
            r.GetRelayeredInfo().CycleChildren(root);
        }
        //set z order for all parents

        int order = 0;
        // Orders run backwards in steps of 10: a sorted list A, B, C gives C 0, B 10, A 20.
        // Objects that never reach root keep their previous order.
        for (int i = sorted.Count - 1; i >= 0; i--)
        {
            sorted[i].SetOrder(order * 10);
            order++;
        }


    }
}
