/*
 * Base behaviour for a piece placed on the factory grid, as a belt, machine, socket or wall
 * fixture. Assigning the master tile or wall registers the piece in the grid. CreateLayers builds
 * its sprite layers from the spec, and those layers are then animated and coloured.
 * CalculateMovement walks downstream through CheckDownChain and CanImportFrom, recursing neighbour
 * to neighbour and filling the canMove and canAccept flags on the spec's IO tiles.
 * CalculateMovementReverse walks upstream through belts via CanOutputTo and CheckUpChainOpen.
 * MoveDrugOn then hands drugs to neighbours using those flags. equipmentSpec and angle must be set
 * before masterTile, because its setter reads both.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Concrete pieces supply drug storage through the abstract members. The base class only decides
/// movement flags and transfers drugs between output and input tiles.
/// </summary>
public abstract class Equipment : BigPharmaBase, Relayered, IComparable<Relayered>
{
    /// <summary>
    /// Origin tile of the footprint. IO tile offsets are measured from its m,n.
    /// </summary>
    private Tile _masterTile;
    private int canAcceptCheckedTick = 0;
    /// <summary>
    /// Lazily built copy of the footprint coordinates. Null means it is not built yet. UpdateCoords
    /// rebuilds it after tiles changes.
    /// </summary>
    private List<Coord> coords = null;
    /// <summary>
    /// Footprint tiles, filled only by the masterTile setter. A piece placed only through
    /// masterWall leaves this empty, so GetCoords returns an empty list for it.
    /// </summary>
    private List<Tile> tiles = new List<Tile>();
    
    /// <summary>
    /// UNCHECKED marks an output not yet decided in the current pass. CanOutputTo returns early for
    /// any other value, which also stops it going round a loop of belts.
    /// </summary>
    public enum CanMove { UNCHECKED, TRUE, FALSE}
    public enum CanAccept { UNCHECKED, TRUE, FALSE}
    /// <summary>
    /// HARD_FULL makes CanImportFrom refuse outright. SOFT_FULL lets an input accept only when the
    /// rest of the chain can move. EMPTY accepts.
    /// </summary>
    public enum Full { HARD_FULL, SOFT_FULL, EMPTY}
    
    /// <summary>
    /// Movement flag per output IO tile. CheckDownChain and CanOutputTo write it, and MoveDrugOn
    /// and AtLeastOneCanMove read it.
    /// </summary>
    public NullDictionary<IOTile, CanMove> canMove = new NullDictionary<IOTile, CanMove>();
    /// <summary>
    /// Acceptance flag per input IO tile. CanImportFrom, CalculateMovementReverse and
    /// CheckUpChainOpen write it.
    /// </summary>
    public NullDictionary<IOTile, CanAccept> canAccept = new NullDictionary<IOTile, CanAccept>();

    /// <summary>
    /// Sprite layers built by CreateLayers, including hatch and cha layers. The animation, colour
    /// and order methods iterate this list.
    /// </summary>
    public List<EquipmentLayer> equipmentLayers = new List<EquipmentLayer>();
    [HideInInspector] public EquipmentSpec equipmentSpec;
    /// <summary>
    /// Every action passed through CreateAction is recorded here, so OnRemove can withdraw it from
    /// the tick manager.
    /// </summary>
    private List<Action> actionList = new List<Action>();
    /// <summary>
    /// Child marker found by name in Start and recoloured by Update when movement debugging is on.
    /// </summary>
    private tk2dSprite debugMovementSprite;
    private Wall _masterWall;
    private RelayeredInfo relayeredInfo;

    private static Action tickAction;

    public abstract bool IsDirectionHard();

    public abstract void AddDrug(Drug drug, IOTile inputTile);

    public abstract Full IsFull(IOTile tile);

    public abstract void ClearOutputDrug(IOTile iot);

    public abstract Drug GetOutputDrug(IOTile iot);

    public abstract void DeleteDrugs();

    /// <summary>
    /// Rotation of the piece. It selects which spec layers are built and the footprint size
    /// returned by GetSize. Only subclasses set it.
    /// </summary>
    public int angle
    {
        get; protected set;
    }

    /// <summary>
    /// Grid column of the origin. It uses the master tile if there is one, else the master wall,
    /// and throws if neither is set.
    /// </summary>
    public int m
    {
        get
        {
            if (masterTile != null)
            {
                return masterTile.m;
            }
            return masterWall.m;
        }
    }

    public int n
    {
        get
        {
            if (masterTile != null)
            {
                return masterTile.n;
            }
            return masterWall.n;
        }
    }

    /// <summary>
    /// Setting this claims the whole footprint in the grid, not just the origin.
    /// </summary>
    public Tile masterTile
    {
        get
        {
            return _masterTile;
        }
        set
        {
            _masterTile = value;
            // The origin is registered first. It is registered again inside the loop, because the
            // origin always lies within the scanned range.
            backbone.grid.AddToEquipment(this, new Coord(_masterTile.m, _masterTile.n));
            
            // The size is an offset from the origin, and the range is inclusive. Min and Max let a
            // rotated, negative offset scan the right way. Example: origin (5,5) and size (2,-1)
            // scan m 5..7 and n 4..5, six tiles.
            Vector2 v = equipmentSpec.GetSize(angle);
            for (int m = Mathf.RoundToInt(Mathf.Min(_masterTile.m, v.x + _masterTile.m));
                m <= Mathf.RoundToInt(Mathf.Max(_masterTile.m, v.x + _masterTile.m)); m++)
            {
                for (int n = Mathf.RoundToInt(Mathf.Min(_masterTile.n, v.y + _masterTile.n));
                    n <= Mathf.RoundToInt(Mathf.Max(_masterTile.n, v.y + _masterTile.n)); n++)
                {
                    Tile t = backbone.grid.tiles[m, n];
                    // Each footprint tile points back at this piece and is appended to tiles. The
                    // coords cache is not cleared here.
                    t.SetEquipmentReference(this);
                    tiles.Add(t);
                    backbone.grid.AddToEquipment(this, new Coord(m, n));
                }
            }
        }
    }

    /// <summary>
    /// A wall-mounted piece registers only its single wall coordinate and adds no footprint tiles.
    /// </summary>
    public Wall masterWall 
    {
        get 
        {
            return _masterWall;
        }
        set
        {
            _masterWall = value;
            backbone.grid.AddToEquipment(this, new Coord(_masterWall.m, _masterWall.n));
        }
    }

    /// <summary>
    /// Runs after the fields are set. It needs a child named "CanMove" with a tk2dSprite, or the
    /// lookup throws.
    /// </summary>
    public void Start()
    {
        gameObject.name = equipmentSpec.id;

        if (!this.IsOfTypeOrSubtype(typeof (Belt)))
        {
            UpdateTransparency();
        }

        debugMovementSprite = transform.FindChild("CanMove").GetComponent<tk2dSprite>();
        debugMovementSprite.gameObject.SetActive(false);
    }

    public void Update()
    {
        // A missing spec is only logged here. Later spec reads elsewhere would still throw.
        if (equipmentSpec == null)
            Debug.LogWarning("Warning: equipment spec is null for tile " + m + "," + n + ", type = " +GetType());

        // Debug colour priority: any output able to move, else any input accepting, else the
        // blocked colour.
        if (backbone.DEBUG_MOVEMENT)
        {
            if (AtLeastOneCanMove())
            {
                debugMovementSprite.gameObject.SetActive(true);
                debugMovementSprite.color = BigPharmaBase.backbone.CAN_MOVE;

            }
            else if (AtLeastOneCanAccept())
            {
                debugMovementSprite.gameObject.SetActive(true);
                debugMovementSprite.color = BigPharmaBase.backbone.UNCHECKED_MOVE;
            }
            else
            {
                debugMovementSprite.gameObject.SetActive(true);
                debugMovementSprite.color = BigPharmaBase.backbone.CANNOT_MOVE;
            }

        }
        else
        {
            debugMovementSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one layer per spec layer entry. An entry with no angle list is used at every
    /// rotation. An entry with a list is used only if it contains the current angle.
    /// </summary>
    public void CreateLayers()
    {
        foreach (EquipmentSpec.LayerInfo layerInfo in equipmentSpec.layerInfo)
        {
            if (layerInfo.angles != null)
            {
                bool layerIsCorrectAngle = false;
                foreach (int layerAngle in layerInfo.angles)
                {
                    if (layerAngle == angle)
                    {
                        layerIsCorrectAngle = true;
                    }
                }

                if (!layerIsCorrectAngle)
                {
                    continue;
                }
            }

            EquipmentLayer el = backbone.CreateEquipmentLayer();
            el.transform.parent = transform;
            el.transform.localPosition = Vector3.zero;
            el.SetLayerInfo(equipmentSpec, layerInfo, angle);
            equipmentLayers.Add(el);

            // A cha entry gets a second, cloned layer whose name has "c" inserted at index 3, so
            // "abcdef" becomes "abccdef". The name needs at least three characters or Insert
            // throws.
            if (layerInfo.cha)
            {
                EquipmentSpec.LayerInfo chaLayer = layerInfo.Clone();
                chaLayer.name = chaLayer.name.Insert(3, "c");

                el = backbone.CreateEquipmentLayer();
                el.transform.parent = transform;
                el.transform.localPosition = Vector3.zero;
                el.SetLayerInfo(equipmentSpec, chaLayer, angle);
                equipmentLayers.Add(el);
            }
        }

        // hatches
        if (equipmentSpec.type.Equals("machine") && !equipmentSpec.noHatches)
        {
            List<IOTile> iotiles = equipmentSpec.GetIOTilesBuild(this);
            foreach (IOTile t in iotiles)
            {
                // This local angle deliberately shadows the property and only orients the hatch
                // sprite.
                int angle;
                if (t.direction == 2)
                    angle = 0;
                else if (t.direction == 3)
                    angle = 90;
                else
                    continue;
                
                EquipmentLayer el = backbone.CreateEquipmentLayer();
                el.transform.parent = transform;
                // The hatch sits at the IO tile's offset from the piece, in world x,z.
                el.transform.position = transform.position + new Vector3(t.m, 0, t.n);
                if (!t.noHatch)
                {
                    if (t.io == IOTile.IO.INPUT)
                    {
                        // The hatch layer name ends with the machine's research-dependent process
                        // tick count, so the hatch animation variant tracks processing speed.
                        el.SetLayerInfo(equipmentSpec,
                            new EquipmentSpec.LayerInfo("hatch_in_<a>_" + backbone.currentGame.playerResearch.GetMachineProcessTicks(equipmentSpec), "hatchAnims"), angle);
                        equipmentLayers.Add(el);                        
                    }
                    else
                    {
                        el.SetLayerInfo(equipmentSpec,
                            new EquipmentSpec.LayerInfo("hatch_out_<a>_" + backbone.currentGame.playerResearch.GetMachineProcessTicks(equipmentSpec), "hatchAnims"), angle);
                        equipmentLayers.Add(el);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the animation to every layer except cha layers.
    /// </summary>
    public void SetAnimation(string animation, bool play = true)
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            // we can't animate the cha layers this way, so we have to ignore them for now
            if (layer.layerInfo.cha)
                continue;

            layer.SetAnimation(animation, play);
        }
    }
    
    /// <summary>
    /// Plays only when the piece is visible, otherwise only sets the animation.
    /// </summary>
    public void SetAnimation(string animation, string layerName)
    {
        this.SetAnimation(animation, layerName, IsInView());
    }
    
    /// <summary>
    /// Matches layer names exactly. Several layers can share a name, and cha layers are not
    /// excluded here.
    /// </summary>
    public void SetAnimation(string animation, string layerName, bool play)
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            if (layer.layerInfo.name.Equals(layerName))
            {
                layer.SetAnimation(animation, play);
            }
        }
    }

    public void Pause()
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            layer.Pause();
        }
    }

    /// <summary>
    /// Resumes the non-cha layers at the given speed and also starts any steam effects the spec
    /// defines.
    /// </summary>
    public void Play(float speed = 1f)
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            // we can't animate the character layers this way, so we have to ignore them for now
            if (layer.layerInfo.cha)
                continue;

            layer.Play(speed);
        }

        if (this.equipmentSpec.steamInfo != null)
        {
            backbone.gameScene.steamManager.PlayEquipmentSteams(equipmentSpec.steamInfo, this);
        }
    }

    /// <summary>
    /// Visibility is false outside the production tab. The tab check is skipped when there is no
    /// GUI. After that it tests whether the origin tile, or the wall, is on screen.
    /// </summary>
    public bool IsInView()
    {
        // if in a shop or the basement we don't want anything to be playing :D
        if (backbone.gameGUI != null && (backbone.gameGUI.currentTab != GameGUI.Tab.PRODUCTION_TAB))
        {
            return false;
        }

        if (masterTile != null)
        {
            return backbone.mainCamera.IsGridCoordOnScreen(masterTile.coord);
        }

        return backbone.mainCamera.IsGridCoordOnScreen(masterWall.coord);
    }

    /// <summary>
    /// Emits steam from every footprint edge that faces outside the footprint. A 2x1 piece has six
    /// such edges: three per tile, because the shared side is skipped.
    /// </summary>
    public void CreateConstructionSteam()
    {
        foreach (Coord c in GetCoords())
        {
            for (int d = 0; d < 4; d++)
            {
                if (!GetCoords().Contains(TWMath.adjacents[d] + c))
                    backbone.gameScene.steamManager.CreateSteamAtCoordInDirection(c, d);
            }
        }
    }

    public void Stop()
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            layer.Stop();
        }
    }

    /// <summary>
    /// Maps a coordinate and side to a movement IO tile. It answers true only when that tile's
    /// acceptance flag is TRUE. Exceptions are logged and give false.
    /// </summary>
    public bool CanAcceptAt(Coord coordAtThisOutput, int d)
    {
        try
        {
            IOTile io = GetInputOutputAtTileMove(coordAtThisOutput, d);
            if (canAccept[io] == CanAccept.TRUE)
            {
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
        }
        return false;
    }


    /// <summary>
    /// IO tile offsets are relative to the origin. Example: origin (4,7) with a tile at offset
    /// (1,0) and direction 2 matches coord (5,7) and direction 2. Returns the first match, or null.
    /// </summary>
    public IOTile GetInputOutputAtTileMove(Coord coord, int direction)
    {
        List<IOTile> iots = equipmentSpec.GetIOTilesMove(this);
        if (iots != null)
        {
            foreach (IOTile t in iots)
            {
                if (t.m + m == coord.m && t.n + n == coord.n && t.direction == direction)
                {
                    return t;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetInputOutputAtTileMove, but over the spec's build IO set. For crossover
    /// belts the build set differs from the movement set.
    /// </summary>
    public IOTile GetInputOutputAtCoordBuild(Coord coord, int direction)
    {
        List<IOTile> iots = equipmentSpec.GetIOTilesBuild(this);
        if (iots != null)
        {
            foreach (IOTile t in iots)
            {
                if (t.m + m == coord.m && t.n + n == coord.n && t.direction == direction)
                {
                    return t;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Downstream pass entry point. The start piece goes on the loop list so a chain that cycles
    /// back to it stops recursing.
    /// </summary>
    public void CalculateMovement()
    {
        List<Equipment> loopCheckList = new List<Equipment>();
        loopCheckList.Add(this);
        CheckDownChain(loopCheckList);
    }

    // this should be called on the equipment attempting to receive the drug
    public bool CanImportFrom(Coord inputCoord, int direction, Drug drug, List<Equipment> loopCheckList)
    {
        try
        {
            if (loopCheckList == null || canAccept == null || canMove == null || equipmentSpec == null)
            {
                return false;
            }

            // With no drug, for example a machine output or an empty belt, the check uses ALL, so
            // any port type can match.
            Drug.Type checkType;
            if (drug != null && drug.data != null)
                checkType = drug.GetDisplayType();
            else
            {
                checkType = Drug.Type.ALL;
            }

            // can move
            IOTile io = GetInputOutputAtTileMove(inputCoord, direction);
            // Only an input port at that coordinate and side can receive.
            if (io == null || io.io == IOTile.IO.OUTPUT || io.io == IOTile.IO.DONT_CARE)
            {
                return false;
            }

            // The port's type mask and the drug's display type must share a bit. A finished-only
            // port shows a warning bubble unless the item is a box.
            if ((io.type & checkType) == Drug.Type.NONE)
            {
                // show red x bubble if we try to place traya on a finished only port
                if ((io.type & Drug.Type.ALL_FINISHED) == Drug.Type.ALL_FINISHED && checkType != Drug.Type.BOX)
                {
                    CreateFinishedOnlyDrugBubble(drug);
                }
                return false;
            }

            // make sure we are not in the loop-check list before checking chaining
            bool isLoopChecking = false;
            // Membership is tested before this piece adds itself, so true means the chain has come
            // back round to it.
            foreach (Equipment eqp in loopCheckList)
            {
                if (eqp == this)
                {
                    isLoopChecking = true;
                }
            }

            // Product and patent gating applies only to an exact Socket, and only while the GUI
            // exists and a real drug is offered.
            if (backbone.gameGUI != null && drug != null && drug.data != null && GetType() == typeof (Socket))
            {
                ProductData product = backbone.currentGame.GetProduct(drug);
                if (product == null)
                {
                    product = backbone.currentGame.AddProduct(drug);
                    // Setting value 2 names new products automatically and lets the drug through.
                    // Any other value posts a naming bubble and button and refuses the drug until
                    // it is named.
                    if (backbone.control.whenProductNeedsName == 2)
                    {
                        product.Autoname();
                        backbone.soundBox.PlaySound("VO.new_player_product");
                    }
                    else
                    {
                        MessageBubble mb = backbone.gameGUI.messageQueue.AddNewProductMessage(product);
                        backbone.drugButtonManager.CreateDrugButton(drug, mb, inputCoord + TWMath.adjacents[direction], "name_drug", Color.black,
                        delegate
                        {
                            MessageBubble bubble = backbone.gameGUI.messageQueue.GetProductBubble(product);
                            if (bubble != null)
                            {
                                bubble.BringUpDialog();
                            }
                        });
                        return false;
                    }
                }
                else if (product.name == null)
                {
                    if (backbone.control.whenProductNeedsName == 2)
                    {
                        product.Autoname();
                    }
                    else
                    {
                        MessageBubble mb = backbone.gameGUI.messageQueue.GetProductBubble(product);
                        if (mb == null)
                        {
                            mb = backbone.gameGUI.messageQueue.AddNewProductMessage(product);
                        }

                        backbone.drugButtonManager.CreateDrugButton(drug, mb, inputCoord + TWMath.adjacents[direction], "name_drug", Color.black,
                            delegate
                            {
                                MessageBubble bubble = backbone.gameGUI.messageQueue.GetProductBubble(product);
                                if (bubble != null)
                                {
                                    bubble.BringUpDialog();
                                }
                            });
                        return false;
                    }
                }

                Patent p = backbone.currentGame.GetCompletedPatentWithId(product.GetPatentId());
                // A completed, unexpired patent held by another player blocks the drug and shows a
                // patent button.
                if (p != null && p.GetPlayer() != GameState.PLAYER && !p.IsExpired())
                {
                    MessageBubble mb = backbone.gameGUI.messageQueue.GetProductBubble(product);
                    if (mb == null)
                    {
                        mb = backbone.gameGUI.messageQueue.AddProductPatentedMessage(product, p);
                    }

                    backbone.drugButtonManager.CreateDrugButton(drug, mb, inputCoord + TWMath.adjacents[direction], "icon_patent_patented_by_ai", Color.black,
                        delegate {
                            MessageBubble bubble = backbone.gameGUI.messageQueue.GetProductBubble(product);
                            if (bubble != null)
                            {
                                bubble.BringUpDialog();
                            }
                        });
                    return false;
                }
            }

            // nothing in the importing tile
            if (this.IsFull(io) == Full.EMPTY)
            {
                // abort if this chain is already being checked
                if (isLoopChecking)
                {
                    // Accepting without recursing is what ends a cycle in the chain.
                    canAccept[io] = CanAccept.TRUE;
                    return true; //move allowed: we just confirmed a loop
                }
                // Only exact Machine instances join the loop list here, so belts are not added as
                // the recursion passes through them.
                if (GetType() == typeof(Machine))
                {
                    loopCheckList.Add(this);
                }

                CheckDownChain(loopCheckList);
                canAccept[io] = CanAccept.TRUE;
                return true; //move allowed: import tile was empty
            }
            // check if the next step moves (= check rest of chain)
            if (IsFull(io) == Full.HARD_FULL) //existing drug can't move
            {
                // import tile is not empty and does not accept type
                canAccept[io] = CanAccept.FALSE;
                return false; //move not allowed: incompatible drug type and filled with drug
            }
            // Soft-full during a loop reuses the flag already stored instead of recursing again.
            if (isLoopChecking)
            {
                if (canMove[io] == CanMove.FALSE)
                {
                    canAccept[io] = CanAccept.FALSE;
                    return false; //move not allowed: import tile does not accept this outputs products
                }
                canAccept[io] = CanAccept.TRUE;
                return true;
            }
            if (GetType() == typeof(Machine))
            {
                loopCheckList.Add(this);
            }
            CheckDownChain(loopCheckList);

            // some equipment needs all outputs to move 
            if (equipmentSpec.needsAllOutputsOpen)
            {
                foreach (CanMove outputcanMove in canMove.Values)
                {
                    if (outputcanMove != CanMove.TRUE)
                    {
                        canAccept[io] = CanAccept.FALSE;
                        return false;
                    }
                }
                canAccept[io] = CanAccept.TRUE;
                return true;
            }
            else
            {
                // Otherwise one moving output is enough to make room.
                if (AtLeastOneCanMove())
                {
                    canAccept[io] = CanAccept.TRUE; //move allowed: next step in chain moves
                    return true;
                }
                canAccept[io] = CanAccept.FALSE;
                return false; //move not allowed: next step in chain can't move
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
        }
        // After an exception the flags may be partly written, and the answer is false.
        return false;
    }

    /// <summary>
    /// For each output IO tile in the build set, asks the neighbour beyond it whether it can take
    /// this piece's outgoing drug, and stores the answer in canMove.
    /// </summary>
    private void CheckDownChain(List<Equipment> loopCheckList)
    {
        // find the output tile(s)
        List<IOTile> iots = equipmentSpec.GetIOTilesBuild(this);
        List<IOTile> iotsMove = null;
        // for each output tile
        if (this.GetType() == typeof(TBelt))
        {
            TBelt crossBelt = (TBelt)this;
            if (crossBelt.type == TBelt.Type.CROSSOVER)
            {
                iotsMove = equipmentSpec.GetIOTilesMove(this);
            }
        }
        foreach (IOTile t in iots)
        {
            if (t.io == IOTile.IO.OUTPUT)
            {
                // figure out what's next to it
                Coord nextCoords = new Coord(m + t.m, n + t.n) + TWMath.adjacents[t.direction];
                Equipment next = backbone.grid.equipment[nextCoords];

                // Belts offer their held input drug. Other pieces offer null, which CanImportFrom
                // treats as type ALL.
                Drug d = GetOutputDrugMoveCalc();
                if (next != null && next.CanImportFrom(nextCoords, (t.direction + 2) % 4, d, loopCheckList))
                {
                    // On a crossover, an output the neighbour accepts is still FALSE unless it is
                    // also in the movement set.
                    if (iotsMove == null || iotsMove.Contains(t))
                    {
                        canMove[t] = CanMove.TRUE;
                    }
                    else // crossbelts only
                    {
                        canMove[t] = CanMove.FALSE;
                    }
                }
                else
                {
                    canMove[t] = CanMove.FALSE;
                }
            }
        }
    }

    /// <summary>
    /// Upstream pass. Each movement input gets an acceptance flag, then the piece beyond it is told
    /// whether it may push in.
    /// </summary>
    public void CalculateMovementReverse()
    {
        List<IOTile> iots = equipmentSpec.GetIOTilesMove(this);
        if (iots != null)
        {
            // for each input
            foreach (IOTile t in iots)
            {
                if (t.io == IOTile.IO.INPUT)
                {
                    // set it to whether we have an empty input or not
                    Full isFull = IsFull(t);
                    // An input accepts when empty, or when soft-full and every recorded output can
                    // move. AllOutputsCanMove is true when no outputs are recorded. The local
                    // canAccept shadows the field, hence this.canAccept below.
                    bool canAccept = (isFull == Full.EMPTY || ((AllOutputsCanMove() && isFull == Full.SOFT_FULL)));
                    if (canAccept)
                    {
                        this.canAccept[t] = CanAccept.TRUE;
                    }
                    else
                    {
                        this.canAccept[t] = CanAccept.FALSE;
                    }

                    // ask the upstream guy if it could move here
                    Coord nextCoords = new Coord(m + t.m, n + t.n) + TWMath.adjacents[t.direction];
                    Equipment next = backbone.grid.equipment[nextCoords];
                    Drug.Type acceptType = t.type;
                    if (next != null)
                    {
                        // The neighbour is addressed from its side, the opposite of t.direction.
                        // It receives this input's accepted types.
                        next.CanOutputTo(nextCoords, (t.direction + 2) % 4, acceptType, canAccept);
                    }
                }
            }
        }
    }

    /// <summary>
    /// False when no outputs are recorded.
    /// </summary>
    public bool AtLeastOneCanMove()
    {
        foreach (CanMove cm in canMove.Values)
        {
            if (cm == CanMove.TRUE)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when no outputs are recorded, unlike AtLeastOneCanMove.
    /// </summary>
    private bool AllOutputsCanMove()
    {
        foreach (CanMove cm in canMove.Values)
        {
            if (cm != CanMove.TRUE)
                return false;
        }
        return true;
    }

    public bool AtLeastOneCanAccept()
    {
        foreach (CanAccept cm in canAccept.Values)
        {
            if (cm == CanAccept.TRUE)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Continues the upstream pass from a belt. downIsOpen says whether the piece this belt feeds
    /// will take something.
    /// </summary>
    private void CheckUpChainOpen(bool downIsOpen)
    {
        // find the input tile(s)
        List<IOTile> iots = equipmentSpec.GetIOTilesMove(this);
        List<IOTile> cross_iots = null;
        // Any piece with spec id "c_belt" is assumed to be a TBelt, otherwise the cast throws. A
        // crossover iterates its build inputs but accepts only those also in its movement set.
        if (equipmentSpec.id == "c_belt")
        {
            TBelt crossBelt = (TBelt)this;
            if (crossBelt.type == TBelt.Type.CROSSOVER)
            {
                cross_iots = iots;
                iots = equipmentSpec.GetIOTilesBuild(this);
            }
        }
        if (iots != null)
        {
            // for each input
            foreach (IOTile t in iots)
            {
                if (t.io == IOTile.IO.INPUT)
                {
                    // set it to whether it could take any thing
                    bool accept = (downIsOpen && (cross_iots == null || cross_iots.Contains(t)));
                    if (accept)
                    {
                        canAccept[t] = CanAccept.TRUE;
                    }
                    else // crossbelts only
                    {
                        canAccept[t] = CanAccept.FALSE;
                    }

                    // ask the upstream guy if it could move here
                    Coord nextCoords = new Coord(m + t.m, n + t.n) + TWMath.adjacents[t.direction];
                    Equipment next = backbone.grid.equipment[nextCoords];
                    Drug.Type acceptType = t.type;
                    if (next != null)
                    {
                        // Recursion upstream stops at machines, sockets and outputs that already
                        // have a decided flag, all in CanOutputTo.
                        next.CanOutputTo(nextCoords, (t.direction + 2) % 4, acceptType, accept);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Called on the upstream neighbour. It decides its output's flag toward the asking piece, then
    /// continues the upstream pass through CheckUpChainOpen.
    /// </summary>
    private void CanOutputTo(Coord outputCoord, int direction, Drug.Type type, bool downIsOpen)
    {
        try
        {
            if (canAccept == null || canMove == null|| equipmentSpec == null)
            {
                return;
            }

            Type equipType = GetType();
            // Only exact Machine and Socket types stop here. Equipment reaching the cast is
            // expected to be a Belt, and another type throws into the catch below, which logs it.
            if (typeof(Machine) == equipType || typeof(Socket) == equipType)
            {
                return;
            }

            Belt b = (Belt)this;
            if (b == null)
            {
                return;
            }

            IOTile io = GetInputOutputAtTileMove(outputCoord, direction);
            if (io == null || io.io == IOTile.IO.INPUT || io.io == IOTile.IO.DONT_CARE)
            {
                return;
            }

            // already decided
            if (canMove[io] != CanMove.UNCHECKED)
            {
                return;
            }

            Drug heldDrug = b.GetInputDrug();
            // An empty belt's output follows downIsOpen. Upstream is still told open, because the
            // empty belt itself has room.
            if (heldDrug == null || heldDrug.data == null)
            {
                if (downIsOpen)
                {
                    canMove[io] = CanMove.TRUE;
                }
                else
                {
                    canMove[io] = CanMove.FALSE;
                }
                CheckUpChainOpen(true);
                return;
            }

            // type is the receiving port's accepted types. A held drug moves only if downstream is
            // open and the types share a bit.
            if (downIsOpen && (heldDrug.GetDisplayType() & type) != Drug.Type.NONE)
            {
                canMove[io] = CanMove.TRUE;
                CheckUpChainOpen(true);
                return;
            }

            // A finished-only port refusing a non-box drug shows the warning bubble before the
            // output is closed.
            if (io.type == Drug.Type.ALL_FINISHED || io.type == Drug.Type.ALL_FINISHED_BOX)
            {
                //show red x message
                if (type != Drug.Type.BOX)
                {
                    CreateFinishedOnlyDrugBubble(heldDrug);
                }
            }
            canMove[io] = CanMove.FALSE;
            // Upstream is told closed, because this belt's drug is stuck.
            CheckUpChainOpen(false);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// Places a warning button at the drug's position rounded to grid x,z. Clicking it shows a
    /// localized notice.
    /// </summary>
    private void CreateFinishedOnlyDrugBubble(Drug drug)
    {
        backbone.drugButtonManager.CreateDrugButton(drug, drug, new Coord(Mathf.RoundToInt(drug.transform.position.x), Mathf.RoundToInt(drug.transform.position.z)), "gui_prod_maker_0000", UnityEngine.Color.white, delegate
        {
            backbone.notificationBox.SetText(SS("&notafinishedproduct>"));
        }, 0.4f);
    }

    /// <summary>
    /// Move a drug on. MoveDrugOn() should only be called on tick initiation.
    /// </summary>
    public bool MoveDrugOn()
    {
        try
        {
            if (equipmentSpec == null || canMove == null)
                return false;
            
            // Only outputs whose flag is TRUE and that hold a drug transfer. A belt, for instance,
            // can have more than one output.
            List<IOTile> iots = equipmentSpec.GetIOTilesMove(this);
            if (iots == null)
            {
                return false;
            }
            
            bool found = false;
            foreach (IOTile t in iots)
            {
                if (t.io == IOTile.IO.OUTPUT && canMove[t] == CanMove.TRUE)
                {
                    Coord nextCoords = new Coord(m + t.m, n + t.n) + TWMath.adjacents[t.direction];
                    Equipment next = backbone.grid.equipment[nextCoords];
                    Drug d = GetOutputDrug(t);
                    if (d != null)
                    {
                        if (next != null)
                        {
                            // The drug animates one step, is added to the neighbour's input facing
                            // back along the move, and then leaves this output.
                            d.Move(t.direction);
                            next.AddDrug(d, next.GetInputOutputAtTileMove(nextCoords, (t.direction + 2)%4));
                            ClearOutputDrug(t);
                            found = true;
                        }
                        else
                        {
                            // With no neighbour the drug moves off the grid and is destroyed.
                            d.MoveAndDestroy(t.direction);
                            ClearOutputDrug(t);
                            found = true;
                        }
                    }
                }
            }

            // A call with nothing to move is logged as a warning and returns false.
            if (!found)
            {
                Debug.LogWarning("A drug should have moved on but was unable at " + Print());
            }
            return found;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Caught exception: " + e + "\n" + e.StackTrace);
        }
        return false;
    }

    /// <summary>
    /// Used only for movement checks. A belt reports its input-side drug, and every other piece
    /// reports null.
    /// </summary>
    public Drug GetOutputDrugMoveCalc()
    {
        if (this.IsOfTypeOrSubtype(typeof(Belt)))
        {
            return (this as Belt).GetInputDrug();
        }
        return null;
    }

    public string Print()
    {
        return GetType() + " at " + m + "," + n;
    }

    private bool IsPartOfSameMachine(int m, int n)
    {
        if (tiles.Contains(backbone.grid.tiles[m, n]))
        {
            Debug.LogWarning(m + "," + n + ", is part of same machine " + GetType());
            return true;
        }
        return false;
    }

    public List<Tile> GetTiles()
    {
        return tiles;
    }

    /// <summary>
    /// Both lists are index-aligned: entry i pairs a neighbour cell with the direction toward it.
    /// Every build IO tile is included, whatever its io kind. Example: origin (2,3) and offset
    /// (0,1) give (2,4) + adjacents[direction].
    /// </summary>
    public void GetConnectionCoordsOut(out List<Coord> adjacentCoords, out List<int> adjacentDirections)
    {
        List<IOTile> iots = equipmentSpec.GetIOTilesBuild(this);
        adjacentCoords = new List<Coord>();
        adjacentDirections = new List<int>();
        int direction;
        foreach (IOTile i in iots)
        {
            direction = i.direction;
            adjacentDirections.Add(direction);
            adjacentCoords.Add(new Coord(m + i.m, n + i.n) + TWMath.adjacents[direction]);
        }
    }

    /// <summary>
    /// Tell our neighboring belts to do their direction calculations again.
    /// </summary>
    public void TellAdjacentBelts()
    {
        List<Coord> adjacentCoords;
        List<int> adjacentDirections;
        GetConnectionCoordsOut(out adjacentCoords, out adjacentDirections);

        // Only neighbours that are belts, or belt subclasses, recalculate.
        for (int i = 0; i < adjacentCoords.Count; i++)
        {
            var next = backbone.grid.equipment[adjacentCoords[i]];
            if (next != null && next.IsOfTypeOrSubtype(typeof(Belt)))
            {
                ((Belt)next).CalculateDirection();
            }
        }
    }

    /// <summary>
    /// Each overload records the action before scheduling it, so OnRemove can unschedule it.
    /// </summary>
    public void AddActionOnProduction(Action a)
    {
        backbone.tickManager.AddActionOnProduction(CreateAction(a));
    }

    public void AddActionOnProduction(Action a, TickManager.Order order)
    {
        backbone.tickManager.AddActionOnProduction(CreateAction(a),order);
    }

    public void AddActionOnMovement(Action a)
    {
        backbone.tickManager.AddActionOnMovement(CreateAction(a));
    }

    public void AddActionOnMovement(Action a, TickManager.Order order)
    {
        backbone.tickManager.AddActionOnMovement(CreateAction(a), order);
    }

    /// <summary>
    /// Returns the same action so registration and scheduling can be chained.
    /// </summary>
    public Action CreateAction(Action a)
    {
        actionList.Add(a);
        return a;
    }

    public void UpdateTransparency()
    {
    }

    /// <summary>
    /// Colours only layers flagged for colour, and the index wraps over the arrays. Three colour
    /// layers with two start colours use entries 0, 1, 0. An empty array makes the modulo throw.
    /// </summary>
    public void TweenColorLayer(Color[] startColors, Color[] endColors)
    {
        var idx = 0;
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            if (layer.layerInfo.color)
            {
                layer.TweenColor(startColors[idx % startColors.Length], endColors[idx % endColors.Length]);
                idx++;
            }
        }
    }

    /// <summary>
    /// With contains true the name is matched as a substring, otherwise exactly.
    /// </summary>
    public void SetColorOfLayer(string layerName, Color c, bool contains = false)
    {
        foreach (EquipmentLayer layer in equipmentLayers)
        {
            if (contains && layer.layerInfo.name.Contains(layerName))
                layer.SetColor(c);

            if (!contains && layer.layerInfo.name.Equals(layerName))
                layer.SetColor(c);
        }
    }

    /// <summary>
    /// Overrides should call this. It emits steam, tells disconnectable neighbours, unschedules
    /// actions and unregisters character layers.
    /// </summary>
    public virtual void OnRemove()
    {
        // set up a steam that fires on remove

        CreateConstructionSteam();
        // make all adjacent stuff re-determine its movement
        
        List<Coord> coords;
        List<int> directions;
        GetConnectionCoordsOut(out coords, out directions);

        for (int i = 0; i < coords.Count; i++)
        {
            if(coords[i] != null)
            {
                Equipment e = backbone.grid.equipment[coords[i]];
                // An empty cell gives null, and "as" then yields null, so such cells are skipped.
                IDisconnectable dc = e as IDisconnectable;
                // The neighbour is told only if it has a build IO tile facing back at this piece.
                // It receives the side facing this piece.
                if (dc != null
                    && e.GetInputOutputAtCoordBuild(coords[i], (directions[i] + 2)%4) != null)
                {
                    dc.DisconnectedFrom((directions[i] + 2)%4);
                }
            }
        }

        // Withdraws every action registered through CreateAction.
        foreach (Action a in actionList)
            backbone.tickManager.RemoveAction(a);

        foreach (EquipmentLayer layer in this.equipmentLayers)
        {
            if(layer.layerInfo.cha)
                backbone.gameScene.characterManager.UnregisterCharacter(layer);
        }
    }

    /// <summary>
    /// Editor-only arrows at each build IO tile. Inputs are green with a dot at the base, outputs
    /// red with a dot at the tip, other tiles a plain yellow line.
    /// </summary>
    void OnDrawGizmos()
    {
        if (equipmentSpec != null)
        {
            List<IOTile> iots = equipmentSpec.GetIOTilesBuild(this);
            foreach (IOTile t in iots)
            {
                if (t.io == IOTile.IO.INPUT)
                {
                    // draw input as a green arrow pointed toward what this guy can take
                    Gizmos.color = Color.green;
                    Vector3 start = new Vector3(t.m, .5f, t.n);
                    // Rotating by minus direction times 90 about Y points direction 0 along +x and
                    // direction 1 along +z, 0.4 units long.
                    Vector3 end = (Quaternion.Euler(0, -t.direction * 90, 0)*(new Vector3(.4f, 0, 0))) + start;
                    Gizmos.DrawLine(transform.position + start, transform.position + end);
                    Gizmos.DrawSphere(transform.position + start, .05f);
                }
                else if (t.io == IOTile.IO.OUTPUT)
                {
                    // draw output as a red arrow pointed in the direction this guy can give
                    Gizmos.color = Color.red;
                    Vector3 start = new Vector3(t.m, .5f, t.n);
                    Vector3 end = (Quaternion.Euler(0, -t.direction * 90, 0) * (new Vector3(.4f, 0, 0))) + start;
                    Gizmos.DrawLine(transform.position + start, transform.position + end);
                    Gizmos.DrawSphere(transform.position + end, .05f);
                }
                else
                {
                    // draw any other tile as a yellow line in its direction
                    Gizmos.color = Color.yellow;
                    Vector3 start = new Vector3(t.m, .5f, t.n);
                    Vector3 end = (Quaternion.Euler(0, -t.direction * 90, 0) * (new Vector3(.4f, 0, 0))) + start;
                    Gizmos.DrawLine(transform.position + start, transform.position + end);
                }
            }
        }
    }

    /// <summary>
    /// True when this piece is of the given class or a class derived from it (a TBelt is a Belt).
    /// </summary>
    public bool IsOfTypeOrSubtype(Type type)
    {
        return type.IsAssignableFrom(GetType());
    }

    /// <summary>
    /// Draw-order comparison. It returns 1 when the other piece lies at greater or equal m and n,
    /// -1 when at lesser or equal, and 0 when unrelated or too far apart.
    /// </summary>
    public int CompareTo(Relayered other)
    {
        if (other == this)
            return 0;

        int dx;
        int dy;
        int closestX = 99;
        int closestY = 99;
        int direction = 0;
        
        foreach (Coord thisC in GetCoords())
        {
            foreach (Coord otherC in other.GetCoords())
            {
                dx = otherC.m - thisC.m;
                dy = otherC.n - thisC.n;

                // The closest gaps are tracked per axis across all coordinate pairs, so they may
                // come from different pairs.
                closestX = Mathf.Min(closestX, Mathf.Abs(dx));
                closestY = Mathf.Min(closestY, Mathf.Abs(dy));

                // The first pair that is aligned on both axes fixes the sign. Mixed pairs such as
                // dx 1, dy -1 decide nothing. Example: this (0,0) and other (1,2) give 1.
                if (direction != 0)
                    continue;

                // Check to see if we're in front or behind
                if (dx >= 0
                    && dy >= 0)
                    direction = 1;
                else if (dx <= 0
                        && dy <= 0)
                    direction = -1;
            }
        }

        // Pieces separated beyond the grid's ordering distance on either axis are treated as
        // unordered.
        if (closestX > Grid.MAX_ORDER_DISTANCE || closestY > Grid.MAX_ORDER_DISTANCE)
            return 0;

        return direction;
    }

    /// <summary>
    /// Returns the cached list, building it on first use.
    /// </summary>
    public List<Coord> GetCoords()
    {
        if (coords == null)
        {
            UpdateCoords();
        }
        return coords;
    }

    /// <summary>
    /// Call after the footprint changes. The list is derived from tiles only, so a wall-only piece
    /// yields an empty list.
    /// </summary>
    public List<Coord> UpdateCoords()
    {
        coords = new List<Coord>();
        foreach (Tile tile in tiles)
        {
            coords.Add(tile.coord);
        }
        return coords;
    }

    /// <summary>
    /// Assigns consecutive sorting orders, starting at order, to layers that are not masks or
    /// shadows and have no fixed order (-1). Starting at 10 with three such layers gives 10, 11,
    /// 12.
    /// </summary>
    public virtual void SetOrder(int order)
    {
        for (int i = 0; i < equipmentLayers.Count; i++)
        {
            EquipmentLayer equipmentLayer = equipmentLayers[i];
            if (!equipmentLayer.layerInfo.mask && !equipmentLayer.layerInfo.shadow && equipmentLayer.layerInfo.order == -1)
            {
                equipmentLayer.animator.Sprite.SortingOrder = order++;
            }
        }
    }

    /// <summary>
    /// Holds whatever ordering info was assigned through AssignRelayeredInfo, for the Relayered
    /// interface.
    /// </summary>
    public RelayeredInfo GetRelayeredInfo()
    {
        return relayeredInfo;
    }

    public void AssignRelayeredInfo(RelayeredInfo newInfo)
    {
        relayeredInfo = newInfo;
    }

    /// <summary>
    /// Placement request: a spec, a rotation and an origin cell.
    /// </summary>
    public class BuildSpec
    {
        public int m;

        public int n;

        public EquipmentSpec spec;

        public int angle;

        public BuildSpec(EquipmentSpec type, int angle, int m, int n)
        {
            this.spec = type;
            this.angle = angle;
            this.m = m;
            this.n = n;
        }

        /// <summary>
        /// Maps grid m to world x and n to world z at ground height, the same axes used for hatch
        /// offsets.
        /// </summary>
        public Vector3 GetPosition()
        {
            return new Vector3(this.m, 0f, this.n);
        }
    }
}
