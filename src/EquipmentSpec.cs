/*
 * Defines a machine type and applies its processing to DrugData. CalculateAllValues turns the
 * loaded properties into runtime caches and must run before the tool offset, sizes or IO tiles are
 * read. IO tiles come from one of three layouts, checked in the order fixed, state-dependent, then
 * T-belt. The output type is taken from the first output tile at angle 0 and reused by Process,
 * Mix and Swap, which rewrite a DrugData's effect slots, concentration, type and accumulated
 * process cost for the owning player.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSpec
{
    /// <summary>
    /// Marks a concentration that has no value any more. GetNewConcentration passes it through
    /// unchanged, and Effect treats it as lying in every region at full strength.
    /// </summary>
    public const int COLLIDED_CONC = -1;

    public bool incinerator;
    public bool packer;
    public bool swapper;
    public bool needsAllOutputsOpen;

	public string type {
		get;
		set;
	}
	
	public string id {
		get;
		set;
	}
	
	public bool noButtonSprite {
		get;
		set;
	}
	
	public FixedIO fixedIO {
		get;
		set;
	}
	
	public ReversibleIO stateIO {
		get;
		set;
	}
	
	public TBeltIO tBeltIO {
		get;
		set;
	}

	public Mixer mixer {
		get;
		set;
	}
	
	public Processor processor {
		get;
		set;
	}
	
	public Maker maker {
		get;
		set;
	}
	
	public Rotator rotator {
		get;
		set;
	}
	
	public Offset toolOffset {
		get;
		set;
	}
	
	public Coord size {
		get;
		set;
	}
	
	public string spriteName {
		get;
		set;
	}

    public SpriteCollection spriteCollection
    {
        get;
        set;
    }

    public string animCollection
    {
        get;
        set;
    }
	
	public GhostMaterial ghostMaterial {
		get;
		set;
	}
	
	public LayerInfo[] layerInfo {
		get;
		set;
	}
	
	public SteamInfo[] steamInfo {
		get;
		set;
	}
	
	public bool noHatches {
		get;
		set;
	}
	
	public int cost {
		get;
		set;
	}

    public int GetAdjustedBuildCost()
    {
        if (SingletonPrefab<Backbone>.instance.currentGame.gameSettings != null)
        {
            // The cost is scaled by the game's build cost setting when present and rounded to
            // nearest, so cost 150 at 1.1 gives 165.
            return (int)Math.Round(cost * SingletonPrefab<Backbone>.instance.currentGame.gameSettings.buildCosts);
        }
        return cost;
    }
	
	public int processCost {
		get;
		set;
	}

    public string title
    {
        get;
        set;
    }

    public string desc
    {
        get;
        set;
    }

    public string processingText
    {
        get;
        set;
    }

    public int nRotations
    {
        get;
        set;
    }

    public int processTime
    {
        get;
        set;
    }

    public double[] colorTween
    {
        get;
        set;
    }

    /// <summary>
    /// ALL stands for "not yet computed"; the first read scans the tiles and stores the result.
    /// </summary>
    private Drug.Type _outputType = Drug.Type.ALL;
    public Drug.Type outputType
    {
        get
        {
            if(_outputType == Drug.Type.ALL)
            {
                _outputType = GetOutputType();
            }
            return _outputType;
        }
    }

    public void CalculateAllValues()
    {
        // Must run before GetToolOffset and GetSize, which read these fields. It must also precede
        // the first GetSize call, because GetSize keeps its first result per angle for good.
        _tOffset = new Vector3((float) toolOffset.x, 0, (float) toolOffset.z);
        _size = new Vector2(size.x, size.z);
        // Each IO layout builds its own per-angle tile tables here, and the tile getters below
        // return null or fail until this has run.
        if (fixedIO != null)
        {
            fixedIO.CalculateAllValues();
        }
        if(stateIO != null)
        {
            stateIO.CalculateAllValues();
        }
        if(tBeltIO != null)
        {
            tBeltIO.CalculateAllValues();
        }
    }

    private Vector3 _tOffset;
    public Vector3 GetToolOffset(int angle)
    {
        // Rotates the offset about the vertical axis by minus the angle, the same way IO tiles are
        // rotated in CalculateAllValues.
        return Quaternion.Euler(0, -angle, 0) * _tOffset;
    }

    private Vector2 _size;
    public Vector2 GetSize(int angle)
    {
        return GetSize(angle, true);
    }

    /// <summary>
    /// Results are kept in two separate caches keyed by angle, one for each zeroBased choice, and
    /// any integer angle is accepted, not only multiples of 90.
    /// </summary>
    public Vector2 GetSize(int angle, bool zeroBased)
    {
        Vector2 cached;
        if (zeroBased)
        {
            if (cachedSizesZeroBased.TryGetValue(angle, out cached))
            {
                return cached;
            }
            // Subtracting one from each side gives the far-corner offset instead of the extent: a
            // 3 by 2 machine gives (2, 1), and at 90 degrees about (-1, 2), since the Z rotation
            // turns x onto y.
            cached = (Quaternion.Euler(0, 0, angle) * (_size - Vector2.one));
            cachedSizesZeroBased[angle] = cached;
            return cached;
        }

        if (cachedSizes.TryGetValue(angle, out cached))
        {
            return cached;
		}

        cached = (Quaternion.Euler(0, 0, angle) * _size);
        cachedSizes[angle] = cached;
        return cached;
    }

    private Dictionary<int, List<IOTile>> inputTilesByAngle = new Dictionary<int, List<IOTile>>();
    private Dictionary<int, IOTile> outputTilesByAngle = new Dictionary<int, IOTile>();
    private Dictionary<int, List<IOTile>> inputTilesByAngleReversed = new Dictionary<int, List<IOTile>>();
    private Dictionary<int, IOTile> outputTilesByAngleReversed = new Dictionary<int, IOTile>();

    private Dictionary<int, Vector2> cachedSizes = new Dictionary<int, Vector2>();
    private Dictionary<int, Vector2> cachedSizesZeroBased = new Dictionary<int, Vector2>();
	
	/// <summary>
	/// Only the first non-null layout is used, in the order fixed, state, T-belt, and with none set
	/// the result is null. Build and Move differ only for T-belts, which overlay build or move IO
	/// kinds.
	/// </summary>
	public List<IOTile> GetIOTilesBuild(int angle)
	{
        if (fixedIO != null)
        {
            return fixedIO.GetIOTiles(angle);
        }
        else if(stateIO != null)
        {
            return stateIO.GetIOTiles(angle);
        }
        else if(tBeltIO != null)
        {
            return tBeltIO.GetIOTilesBuild(angle);
        }
        return null;
    }
	public List<IOTile> GetIOTilesMove(Equipment e)
	{
        if (fixedIO != null)
        {
            return fixedIO.GetIOTiles(e);
        }
        else if(stateIO != null)
        {
            return stateIO.GetIOTiles(e);
        }
        else if(tBeltIO != null)
        {
            return tBeltIO.GetIOTilesMove(e);
        }
        return null;
    }
	/// <summary>
	/// Fixed and state layouts return the same tiles here as for moving, and a state layout picks
	/// the tiles of the equipment's current state.
	/// </summary>
	public List<IOTile> GetIOTilesBuild(Equipment e)
	{
        if (fixedIO != null)
        {
            return fixedIO.GetIOTiles(e);
        }
        else if(stateIO != null)
        {
            return stateIO.GetIOTiles(e);
        }
        else if(tBeltIO != null)
        {
            return tBeltIO.GetIOTilesBuild(e);
        }
        return null;
    }

    public string GetMaskAnimation(int angle, string clip)
    {
		// Belts have no mask animation. Other names are spriteName, "_m_", the angle and an
		// optional clip, so sprite "press" at 90 with clip "run" gives "press_m_90_run".
		if(type.Equals("belt"))
		{
			return null;
		}
		else if(clip != null)
        {
            return spriteName + "_m_" + angle + "_" + clip;
        }
        return spriteName + "_m_" + angle;
    }
	
	public string GetShadowAnimation(int angle)
	{
		// Ports use a separate shadow clip with the "_nobox" suffix.
		if(type.Equals("port"))
		{
			return spriteName + "_s_"+angle+"_nobox";
		}
		return spriteName + "_s_"+angle;
	}
	
	public tk2dSpriteAnimation GetAnimCollection(Backbone backbone)
	{
		return backbone.animCollectionById[animCollection];
	}
	
	public string GetGhostMaterial(int angle)
	{
		// One material for all angles wins; otherwise byAngle is indexed by quarter turn, so 270
		// reads entry 3. Angles are expected in steps of 90.
		if(ghostMaterial.all != null)
		{
			return ghostMaterial.all;
		}
		return ghostMaterial.byAngle[angle/90];
	}
	
	public string GetSpriteCollection(int angle)
	{
        // Follows the same rule as GetGhostMaterial: one shared collection, or byAngle[angle /
        // 90].
        if (spriteCollection.all != null)
		{
            return spriteCollection.all;
		}
        return spriteCollection.byAngle[angle / 90];
	}

    public bool IsExport()
    {
        return id.Equals("export");
    }

    public string GetTitle()
    {
        return title;
    }
	
	public string GetProcessingText()
	{
		return processingText;
	}

    public string GetId()
    {
        return id;
    }

    public int GetRotations()
    {
        return nRotations;
    }

    public int GetInputCount()
    {
        int inputs = 0;
        // Inputs are counted on the angle-0 layout, since rotation moves tiles but keeps their
        // kinds.
        foreach (IOTile tile in GetIOTilesBuild(0))
        {
            if (tile.io == IOTile.IO.INPUT)
            {
                inputs++;
            }
        }
        return inputs;
    }

    public void Process(DrugData drugData, string player, int specialValue = 0)
    {
        Effect[] effects = drugData.effects;
        // Results go into a new array so every reaction check sees the original slots, not ones
        // already changed earlier in the loop.
        Effect[] newEffects = new Effect[effects.Length];

        for (int i = 0; i < effects.Length; i++)
        {
            Effect e = effects[i];
            if(e != null)
            {
                // CheckHow decides from this machine's id, the concentration, the output type and
                // all slots whether the effect reacts. A product of "none" clears the slot, and
                // any other product replaces it with that effect from the store.
                if(e.GetReaction() != null && e.GetReaction().CheckHow(id, drugData.concentration, outputType, effects))
                { // We need to react!!!
                    if(e.GetReaction().product.Equals("none"))
                    {
                        e = null; // React into nothing 
                    }
                    else
                    {
                        e = SingletonPrefab<Backbone>.instance.store.allEffects[e.GetReaction().product];
                    }
                }
            }

            // A rotator shifts every slot forward by specialValue with wrap-around, so with 1,
            // slot 3 lands in slot 0 and slot 0 in slot 1.
            if (rotator != null) // Rotator special!
            {
                newEffects[(i + specialValue) % 4] = e;
            }
			else // Default
			{
            	newEffects[i] = e;
			}
        }

        drugData.effects = newEffects;
        // Concentration changes only on processors, and specialValue is passed on as the
        // sequencer's chosen concentration.
        if (processor != null)
        {
            drugData.concentration = GetNewConcentration(drugData.concentration, specialValue);
        }
        drugData.type = outputType;
        // Costs accumulate across all the machines the drug passes through, at the player's
        // researched rate for this machine.
        drugData.processCost += SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetMachineProcessCost(this); // Add cost
    }
    
    public int GetNewConcentration(int oldConc, int sequencerConc)
    {
        // Collided concentrations stay collided. Otherwise only the first processor rule that is
        // set applies, in the order linear, multiply, fixed, invert, choose, collided, and with
        // none set the value is unchanged.
        if (oldConc == COLLIDED_CONC) return oldConc;

        if(processor != null)
        {
            if(processor.linearConc != 0)
            {
                // Linear and multiply results are clamped by CapConc, so 18 + 5 gives 20, and 15 ×
                // 1.5 = 22.5 also ends at 20.
                return CapConc(oldConc + processor.linearConc);
            }
            if(processor.multiplyConc != 0)
            {
                return CapConc(Mathf.RoundToInt((float)(oldConc*processor.multiplyConc)));
            }
            if(processor.fixedConc != 0)
            {
                // A fixed concentration is returned as set, without clamping.
                return processor.fixedConc;
            }
            if(processor.invertConc)
            {
                // Inversion flips between the two halves of the 1 to 20 range, so 4 becomes 14 and
                // 15 becomes 5.
                if(oldConc <= 10)
                {
                    return oldConc + 10;
                }
                else
                {
                    return oldConc - 10;
                }
            }
            if(processor.chooseConc != null)
            {
                // Any non-null chooseConc means the caller's sequencer value is used as is,
                // without clamping.
                return sequencerConc;
            }
            if(processor.collided)
            {
                return COLLIDED_CONC;
            }
        }
        return oldConc;
    }

    public static int CapConc(int newConc)
    {
        // Clamps to 1..20, so 0 becomes 1 and 25 becomes 20.
        return Mathf.Max(1, Mathf.Min(20, newConc));
    }

    /// <summary>
    /// Writes the mixed result into inputOutput. In each slot the first input's effect is kept
    /// unless it is empty; when the inputs are swapped, the second input's effect wins wherever it
    /// is non-null. Concentration comes from the second input only when swapped.
    /// </summary>
    public void Mix(DrugData inputOutput, DrugData input2, bool inputsSwapped, string player)
    {
        Effect[] newEffects = new Effect[inputOutput.effects.Length];
        for (int i = 0; i < newEffects.Length; i++)
        {
            if (inputOutput.effects[i] != null && (!inputsSwapped || input2.effects[i] == null))
            {
                newEffects[i] = inputOutput.effects[i];
            }
            else
            {
                newEffects[i] = input2.effects[i];
            }
        }
        inputOutput.effects = newEffects;

        if(inputsSwapped)
        {
            inputOutput.concentration = input2.concentration;
        }

        inputOutput.type = this.outputType;
        // The result receives the machine cost plus everything already spent on the second input,
        // so the second input's history carries into the mix.
        inputOutput.processCost += SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetMachineProcessCost(this) + input2.processCost; // Add cost
    }

    /// <summary>
    /// Exchanges the slots flagged in swapPosition between the two inputs in place, and unflagged
    /// slots stay put. Both drugs take the machine's output type.
    /// </summary>
    public void Swap(DrugData input1, DrugData input2, bool[] swapPosition, string player)
    {
        Effect tmpEffect;
        for (int i = 0; i < swapPosition.Length; i++)
        {
            if (swapPosition[i])
            {
                tmpEffect = input1.effects[i];
                input1.effects[i] = input2.effects[i];
                input2.effects[i] = tmpEffect;
            }
        }

        input1.type = this.outputType;
        input2.type = this.outputType;

        // Integer division splits the cost, so a machine cost of 5 adds 2 to each drug.
        input1.processCost += SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetMachineProcessCost(this) / 2; // Add cost, only half each
        input2.processCost += SingletonPrefab<Backbone>.instance.currentGame.companyByPlayer[player].research.GetMachineProcessCost(this) / 2; // Add cost, only half each
    }

    private Drug.Type GetOutputType()
    {
        // Searches the angle-0 layout. A machine with no output tile throws, so outputType must
        // only be read for machines that produce something.
        foreach (IOTile tile in GetIOTilesBuild(0))
        {
            if (tile.io == IOTile.IO.OUTPUT)
            {
                return tile.type;
            }
        }
        throw new Exception("Machine " + id + " has no output but is being asked for one");
    }

    /// <summary>
    /// Maps a take color name to its slot index, 0 to 3, and an unknown name throws from the
    /// dictionary lookup.
    /// </summary>
    private static Dictionary<string, int> TAKE_NUMBER_FROM_COLOR = new Dictionary<string, int> { { "blue", 0 }, { "pink", 1 }, { "yellow", 2 }, { "teal", 3 } };

    public class FixedIO
    {
        public TileJson[] ioTiles
        {
            get;
            set;
        }

        private Dictionary<int, List<IOTile>> tilesByAngle = new Dictionary<int, List<IOTile>>();
        public void CalculateAllValues()
        {
            // Builds the layout for 0, 90, 180 and 270 degrees, keyed by angle. An empty or
            // missing tile list leaves the table empty, and the getters then return null.
            for (int i = 0; i < 4; i++)
            {
                if (ioTiles != null && ioTiles.Length > 0)
                {
                    List<IOTile> ios = new List<IOTile>();
                    foreach (TileJson t in ioTiles)
                    {
                        Vector3 v = new Vector3(t.m, 0, t.n);
                        // Rotating by -i × 90 about the vertical axis and rounding removes float
                        // error, so tile (m 1, n 0) at 90 degrees becomes (0, 1) and its direction
                        // d steps by one quarter turn modulo 4.
                        v = Quaternion.Euler(0, -i * 90, 0) * v;
                        int[] take = CreateTakeArray(t.take);
                        // drugType must be a key of Drug.TYPE_FROM_NAME and io a name of
                        // IOTile.IO, because Enum.Parse throws on anything else.
                        ios.Add(new IOTile(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z), (t.d + i) % 4, Drug.TYPE_FROM_NAME[t.drugType], (IOTile.IO)Enum.Parse(typeof(IOTile.IO), t.io), take, t.noHatch));
                    }
                    tilesByAngle[i * 90] = ios;
                }
            }
        }

        private int[] CreateTakeArray(string[] take)
        {
            // Take colors become slot indexes, and a tile with no take list keeps null.
            int[] newTake = null;
            if (take != null)
            {
                newTake = new int[take.Length];
                for (int i = 0; i < newTake.Length; i++)
                {
                    newTake[i] = EquipmentSpec.TAKE_NUMBER_FROM_COLOR[take[i]];
                }
            }
            return newTake;
        }

        public List<IOTile> GetIOTiles(int angle)
        {
            // Only the four keyed angles exist, and any other angle throws from the dictionary.
            if (tilesByAngle.Count > 0)
            {
                return tilesByAngle[angle];
            }
            return null; // Variable default angle IOTiles, return null
        }

        public List<IOTile> GetIOTiles(Equipment e)
        {
            if (tilesByAngle.Count > 0)
            {
                return tilesByAngle[e.angle];
            }
            return null; // Variable default angle IOTiles, return null
        }
    }

    /// <summary>
    /// Keeps one rotated layout per state, in the order of states, and the state number reported by
    /// the equipment indexes that list.
    /// </summary>
    public class ReversibleIO
    {
        public State[] states
        {
            get;
            set;
        }

        private List<Dictionary<int, List<IOTile>>> ioTilesByStateThenAngle = new List<Dictionary<int, List<IOTile>>>();
        public void CalculateAllValues()
        {
            int i = 0;
            foreach (State s in states)
            {
                // A dictionary is added for every state, even one without tiles, so list positions
                // stay equal to state numbers.
                ioTilesByStateThenAngle.Add(new Dictionary<int, List<IOTile>>());

                for (int j = 0; j < 4; j++)
                {
                    if (s.ioTiles != null && s.ioTiles.Length > 0)
                    {
                        List<IOTile> ios = new List<IOTile>();
                        foreach (TileJson t in s.ioTiles)
                        {
                            Vector3 v = new Vector3(t.m, 0, t.n);
                            v = Quaternion.Euler(0, -j * 90, 0) * v;
                            // Tiles are built like FixedIO tiles, but without a take list.
                            ios.Add(new IOTile(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z), (t.d + j) % 4, Drug.TYPE_FROM_NAME[t.drugType], (IOTile.IO)Enum.Parse(typeof(IOTile.IO), t.io), t.noHatch));
                        }
                        ioTilesByStateThenAngle[i][j * 90] = ios;
                    }
                }
                i++;
            }
        }


        /// <summary>
        /// Without a specific equipment, the layout of state 0 is used.
        /// </summary>
        public List<IOTile> GetIOTiles(int angle)
        {
            if (ioTilesByStateThenAngle.Count > 0)
            {
                return ioTilesByStateThenAngle[0][angle];
            }
            return null; // Variable default angle IOTiles, return null
        }

        public List<IOTile> GetIOTiles(Equipment e)
        {
            if (ioTilesByStateThenAngle.Count > 0)
            {
                // The equipment must implement IStateIO, and a state whose layout is empty yields
                // null.
                int state = ((IStateIO)e).GetState();
                if(ioTilesByStateThenAngle[state].Count > 0)
                {
                    return ioTilesByStateThenAngle[state][e.angle];
                }
            }
            return null; // Variable default angle IOTiles, return null
        }

        public class State
        {
            public TileJson[] ioTiles
            {
                get;
                set;
            }
        }
    }

    /// <summary>
    /// Stores the belt's tiles with no fixed IO kind; each placed belt supplies the kinds from its
    /// own build or move list.
    /// </summary>
    public class TBeltIO
    {
        private Dictionary<int, List<IOTile>> tilesByAngle = new Dictionary<int, List<IOTile>>();
        
        public TileJson[] ioTiles
        {
            get;
            set;
        }
        public void CalculateAllValues()
        {
            for (int i = 0; i < 4; i++)
            {
                if (ioTiles != null && ioTiles.Length > 0)
                {
                    List<IOTile> ios = new List<IOTile>();
                    foreach (TileJson t in ioTiles)
                    {
                        Vector3 v = new Vector3(t.m, 0, t.n);
                        v = Quaternion.Euler(0, -i * 90, 0) * v;
                        ios.Add(new IOTile(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z), (t.d + i) % 4, Drug.TYPE_FROM_NAME[t.drugType], IOTile.IO.DONT_CARE, t.noHatch));
                    }
                    tilesByAngle[i * 90] = ios;
                }
            }
        }

        public List<IOTile> GetIOTilesBuild(int angle)
        {
            // Returns fresh IOTile copies on each call, so callers can't alter the cached tiles.
            List<IOTile> iosNew = new List<IOTile>();
            List<IOTile> ios = tilesByAngle[angle];
            foreach (IOTile io in ios)
            {
                iosNew.Add(new IOTile(io.m, io.n, io.direction, io.type, IOTile.IO.DONT_CARE, io.noHatch));
            }
            return iosNew;
        }

        public List<IOTile> GetIOTilesBuild(Equipment e)
        {
            // buildIOS is matched to tiles by position, so entry k sets the kind of the k-th tile,
            // and a null list leaves every tile DONT_CARE.
            IOTile.IO[] ioses = ((TBelt)e).buildIOS;
            List<IOTile> iosNew = new List<IOTile>();
            List<IOTile> ios = tilesByAngle[e.angle];
            int count = 0;
            IOTile.IO io;
            foreach (IOTile ioT in ios)
            {
                if (ioses == null)
                {
                    io = IOTile.IO.DONT_CARE;
                }
                else
                {
                    io = ioses[count];
                }
                iosNew.Add(new IOTile(ioT.m, ioT.n, ioT.direction, ioT.type, io, ioT.noHatch));
                count++;
            }
            return iosNew;
        }

        public List<IOTile> GetIOTilesMove(Equipment e)
        {
            // Uses the same positional matching, with the belt's move list.
            IOTile.IO[] ioses = ((TBelt)e).moveIOS;
            List<IOTile> iosNew = new List<IOTile>();
            List<IOTile> ios = tilesByAngle[e.angle];
            int count = 0;
            foreach (IOTile ioT in ios)
            {
                iosNew.Add(new IOTile(ioT.m, ioT.n, ioT.direction, ioT.type, ioses[count], ioT.noHatch));
                count++;
            }
            return iosNew;
        }
    }

    public class Mixer
    {
        public Mixer ()
        {

        }
    }

    /// <summary>
    /// A zero, false or null field means that rule is off, and GetNewConcentration takes the first
    /// rule that is set.
    /// </summary>
    public class Processor
    {
        public int linearConc = 0;
        /// <summary>
        /// A factor applied before rounding, so 0.5 halves the concentration.
        /// </summary>
        public double multiplyConc = 0;
        public int fixedConc = 0;
        public bool invertConc = false;
        public int[] chooseConc = null;
        public bool collided = false;

        public Processor()
        {
            
        }
    }

    public class Maker
    {
        public Maker()
        {
            
        }
    }

    /// <summary>
    /// Carries no data; a non-null rotator makes Process rotate the effect slots.
    /// </summary>
    public class Rotator
    {
        public Rotator()
        {
            
        }
    }

    /// <summary>
    /// Tool offset in tile units along x and z, turned into a vector by CalculateAllValues.
    /// </summary>
    public class Offset
    {
        public Offset()
        {
            
        }

        public double x
        {
            get;
            set;
        }

        public double z
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Footprint along x and z, read by GetSize.
    /// </summary>
    public class Coord
    {
        public Coord()
        {
            
        }

        public int x
        {
            get;
            set;
        }

        public int z
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One IO tile as loaded: offset m, n from the machine origin, direction d in quarter turns,
    /// the drug type and IO kind by name, and optional take colors.
    /// </summary>
    public class TileJson
    {
        public TileJson()
        {
            
        }

        public int m
        {
            get;
            set;
        }

        public int n
        {
            get;
            set;
        }

        public int d
        {
            get;
            set;
        }


        public string drugType
        {
            get;
            set;
        }

        public string io
        {
            get;
            set;
        }

        public string[] take
        {
            get;
            set;
        }
        public bool noHatch = false;
    }

    /// <summary>
    /// Either one material name for all angles or one per quarter turn.
    /// </summary>
    public class GhostMaterial
    {
        public GhostMaterial()
        {
            
        }

        public string all
        {
            get;
            set;
        }

        public string[] byAngle
        {
            get;
            set;
        }
    }

    public class SpriteCollection
    {
        public SpriteCollection()
        {

        }

        public string all
        {
            get;
            set;
        }

        public string[] byAngle
        {
            get;
            set;
        }
    }

    public class LayerInfo
    {
        public string name; // The name of the layer, usually the behavior or part of the machine it's supposed to represent
        public bool shadow;
        public bool mask;
        public bool color;
        public bool noGhost;
        public bool cha;
        public int[] angles;
        public string defaultAnim; // The name of the default animation used (idle)
        public string animationLibraryId; // The name of the library this animation is a part of (belt, port, etc)
        public int order = -1; // Overriden order for sprites
        public int x = 0; // X-Offset of sprite
        public int y = 0; // Y-Offset of sprite
        public LayerInfo()
        {

        }

        public LayerInfo(string name, string animationLibraryId)
        {
            this.name = name;
            this.animationLibraryId = animationLibraryId;
        }

        /// <summary>
        /// Copies the angles array too, so editing the clone's angles leaves the original alone.
        /// </summary>
        public LayerInfo Clone()
        {
            return new LayerInfo()
            {
                name = name,
                shadow = shadow,
                mask = mask,
                color = color,
                noGhost = noGhost,
                cha = cha,
                angles = angles != null ? angles.Clone() as int[] : null,
                defaultAnim = defaultAnim,
                animationLibraryId = animationLibraryId,
                order = order,
                x = x,
                y = y
            };
        }
    }

    public class CharacterInfo
    {
        public int x;
        public int y;
        public CharacterInfo()
        {

        }
    }

    public class SteamInfo
    {
        public int angle;
        public int x;
        public int y;
        public int delay;
        public int rotate;
        public int r;
        public int g;
        public int b;
        public SteamInfo()
        {

        }
    }

	
}
