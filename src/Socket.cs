/*
 * Turns a grid tile into a port that either buys ingredients and feeds them onto adjacent
 * equipment (IMPORT) or sells drugs that arrive (EXPORT). SetDrugSpec switches between IMPORT and
 * NONE, and SetExport switches to EXPORT. On import, DoMovementFirst buys a drug into inputDrug
 * and promotes it to outputDrug, then DoMovement hands outputDrug on through MoveDrugOn. On
 * export, AddDrug fills inputDrug and DoProduction sells it, records the sale and frees the slot.
 * Highlight state drives the port_f and port_g layers and gates the hover reactions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Socket : Equipment, IDisconnectable, IStateIO
{
    public enum Highlight
    {
        OFF,
        WHITE,
        GREEN,
        PURPLE
    }

    /// <summary>
    /// Start resets any state other than IMPORT or EXPORT to NONE, so a DISABLED value does not
    /// survive Start.
    /// </summary>
    public enum State
    {
        NONE,
        EXPORT,
        IMPORT,
        DISABLED
    }

    private DrugButton _drugButton;

    private DrugSpec _drugSpec;

    /// <summary>
    /// For an import socket this holds a freshly bought drug. For an export socket it holds a
    /// delivered drug waiting to be sold.
    /// </summary>
    public Drug inputDrug;

    /// <summary>
    /// Only the import path fills this. ClearOutputDrug empties it once the drug has been taken.
    /// </summary>
    public Drug outputDrug;

    public State state;

    /// <summary>
    /// These fields snapshot the last drug sold, written by SaveSoldDrugInfo.
    /// </summary>
    public Effect[] effects;

    public int concentration;

    public int combinedValueAtSale;

    public int rawCost;

    public int processCost;

    public int nPacked;

    public Drug.Type type;

    public string name;

    private Highlight currentHighlight;

    /// <summary>
    /// Indexed by angle / 90, so angle must be 0, 90, 180 or 270. Each entry lifts the button by
    /// 1.5 and shifts it half a unit along x or z.
    /// </summary>
    private Vector3[] OFFSET = new Vector3[4]
    {
        new Vector3(-0.5f, 1.5f, 0f),
        new Vector3(0f, 1.5f, -0.5f),
        new Vector3(0.5f, 1.5f, 0f),
        new Vector3(0f, 1.5f, 0.5f)
    };

    private static Color PURPLE_COLOR = TWMath.ColorFromHex(0xF1A3FFEE);

    private static Color GREEN_COLOR = new Color(0.6f, 1f, 0.6f, 1f);

    private static Color WHITE_COLOR = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Created on first access and parented to the socket at its origin, then moved by the angle's
    /// offset in world space. For example, angle 270 uses OFFSET[3], a shift of (0, 1.5, 0.5).
    /// </summary>
    public DrugButton drugButton
    {
        get
        {
            if (_drugButton == null)
            {
                _drugButton = BigPharmaBase.backbone.CreateSocketButton();
                _drugButton.transform.parent = transform;
                _drugButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                _drugButton.transform.position += OFFSET[angle / 90];
            }

            return _drugButton;
        }
    }

    public DrugSpec drugSpec => _drugSpec;

    /// <summary>
    /// The grid plane is world x/z, so y here reads the z coordinate.
    /// </summary>
    private float x { get { return transform.position.x; } }
    private float y { get { return transform.position.z; } }

    /// <summary>
    /// Import and export sockets skip the b, c and d layers. Any other state is forced to NONE
    /// before base.Start runs.
    /// </summary>
    private void Start()
    {
        if (state == State.IMPORT || state == State.EXPORT)
        {
            base.Start();
            SetAnimation(null, "port_floor_<a>");
            SetAnimation(null, "port_a_<a>", false);
            SetAnimation(null, "port_e_<a>");
            SetAnimation("off", "port_f_<a>_<anim>");
            SetAnimation("off", "port_g_<a>_<anim>");
        }
        else
        {
            state = State.NONE;
            base.Start();
            SetAnimation(null, "port_floor_<a>");
            SetAnimation(null, "port_a_<a>", false);
            SetAnimation("open", "port_b_<a>_<anim>", false);
            SetAnimation("on", "port_c_<a>_<anim>");
            SetAnimation("off", "port_d_<a>_<anim>");
            SetAnimation(null, "port_e_<a>");
            SetAnimation("off", "port_f_<a>_<anim>");
            SetAnimation("off", "port_g_<a>_<anim>");
        }
    }

    public void DoMovementFirst()
    {
        try
        {
            // A spec is required and the input slot must be empty, so at most one drug is bought
            // per call.
            if (state == State.IMPORT && drugSpec != null && inputDrug == null)
            {
                CreateItem(drugSpec);
            }

            // This runs after CreateItem, so a drug bought in this call can be promoted in the
            // same call. An unmoved previous output is recycled with a warning rather than kept.
            if (state == State.IMPORT && AtLeastOneCanMove())
            {
                if (outputDrug != null)
                {
                    Debug.LogWarning("Warning: Haven't moved old output drug from socket yet");
                    outputDrug.Recycle();
                }

                outputDrug = inputDrug;
                inputDrug = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"Caught exception: {e}\n{e.StackTrace}");
        }
    }

    public void DoMovement()
    {
        try
        {
            // The port_a layer is set only when MoveDrugOn reports success.
            if (outputDrug != null && MoveDrugOn())
            {
                SetAnimation(null, "port_a_<a>");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"Caught exception: {e}\n{e.StackTrace}");
        }
    }

    public void DoProduction()
    {
        try
        {
            // Only export sockets holding a delivered drug sell.
            if (state != State.EXPORT || inputDrug == null)
            {
                return;
            }

            ProductData product = BigPharmaBase.backbone.currentGame.GetProduct(inputDrug);
            // With no product, or a product without a name, the drug stays in inputDrug. IsFull
            // then keeps reporting HARD_FULL, so nothing more is accepted.
            if (product != null && product.name != null)
            {
                int combinedValue = inputDrug.combinedValue;
                // The cost passed to the sale is rawCost + processCost. For example, 30 + 20 gives
                // 50, alongside the combinedValue credited as money and revenue.
                int amount = inputDrug.rawCost + inputDrug.processCost;
                BigPharmaBase.backbone.money.AddMoney(combinedValue, new Vector3(x, 0f, y));
                // The pack count passed is at least 1, so nPacked 0 is treated as 1.
                product.Sale(combinedValue, amount, Mathf.Max(1, inputDrug.data.nPacked));
                BigPharmaBase.backbone.currentGame.AddRevenue(combinedValue);
                drugButton.SetSoldDrug(this, inputDrug);
                // The snapshot must be taken before Recycle hands the drug back.
                SaveSoldDrugInfo(inputDrug);
                inputDrug.Recycle();
                inputDrug = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"Caught exception: {e}\n{e.StackTrace}");
        }
    }

    /// <summary>
    /// A null spec closes the port, hides the button, discards any pending input and notifies the
    /// neighbour. A non-null spec opens it as an importer and tells adjacent belts.
    /// </summary>
    public void SetDrugSpec(DrugSpec spec, bool animate = true)
    {
        _drugSpec = spec;
        if (_drugSpec == null)
        {
            state = State.NONE;
            SetAnimation("close", "port_b_<a>_<anim>");
            SetAnimation("on", "port_c_<a>_<anim>");
            SetAnimation("off", "port_d_<a>_<anim>");
            drugButton.gameObject.SetActive(false);
            drugButton.RemoveToolCallback();
            drugButton.flown = false;
            if (inputDrug != null)
            {
                inputDrug.Recycle();
                inputDrug = null;
            }

            Disconnected();
        }
        else
        {
            state = State.IMPORT;
            SetAnimation("open", "port_b_<a>_<anim>");
            SetAnimation("off", "port_c_<a>_<anim>");
            SetAnimation("on", "port_d_<a>_<anim>");
            drugButton.SetImportSocket(this, animate);
            TellAdjacentBelts();
        }
    }

    private void CreateItem(DrugSpec drugSpec)
    {
        // price = round(current market value × (1 − ingredient discount)). For example, a value of
        // 40 with discount 0.25 gives 30, which is charged and recorded as ingredient cost.
        int price = Mathf.RoundToInt(BigPharmaBase.backbone.marketSimulator.GetCurrentValue(drugSpec) * (1f - BigPharmaBase.backbone.currentGame.playerResearch.GetIngredientDiscount(drugSpec.ingredientNumber)));
        inputDrug = BigPharmaBase.backbone.gameScene.drugManager.GetDrug();
        inputDrug.transform.position = new Vector3(x, 0f, y);
        // The spec's effects array is cloned, so the drug gets its own array rather than sharing
        // the spec's.
        inputDrug.data = new DrugData(drugSpec.effects.Clone() as Effect[], drugSpec.type, drugSpec.concentration, price, 0, 0);
        BigPharmaBase.backbone.money.SubtractMoney(price, new Vector3(x, 0f, y));
        BigPharmaBase.backbone.currentGame.AddIngredientCost(price);
        BigPharmaBase.backbone.marketSimulator.AddBoughtIngredient(drugSpec, GameState.PLAYER);
    }

    private void SaveSoldDrugInfo(Drug d)
    {
        effects = d.effects.Clone() as Effect[];
        concentration = d.concentration;
        combinedValueAtSale = d.combinedValue;
        rawCost = d.rawCost;
        processCost = d.processCost;
        nPacked = d.data.nPacked;
        type = d.type;
        name = d.name;
    }

    /// <summary>
    /// The angle set here is later used as an index into OFFSET.
    /// </summary>
    public void setTypeAndAngle(EquipmentSpec type, int angle)
    {
        equipmentSpec = type;
        this.angle = angle;
    }

    /// <summary>
    /// currentHighlight is what OnHoverOver and OnHoverOut test, so it is updated on every branch.
    /// </summary>
    public void SetHighlight(Highlight state)
    {
        switch (state)
        {
            case Highlight.OFF:
                currentHighlight = Highlight.OFF;
                SetAnimation("off", "port_f_<a>_<anim>");
                SetAnimation("off", "port_g_<a>_<anim>");
                break;
            case Highlight.WHITE:
                currentHighlight = Highlight.WHITE;
                SetAnimation("on", "port_f_<a>_<anim>");
                SetAnimation("on", "port_g_<a>_<anim>");
                SetColorOfLayer("port_f_<a>_<anim>", Color.white);
                SetColorOfLayer("port_g_<a>_<anim>", Color.white);
                break;
            case Highlight.GREEN:
                currentHighlight = Highlight.GREEN;
                SetAnimation("on", "port_f_<a>_<anim>");
                SetAnimation("on", "port_g_<a>_<anim>");
                SetColorOfLayer("port_f_<a>_<anim>", GREEN_COLOR);
                SetColorOfLayer("port_g_<a>_<anim>", GREEN_COLOR);
                break;
            case Highlight.PURPLE:
                currentHighlight = Highlight.PURPLE;
                SetAnimation("on", "port_f_<a>_<anim>");
                SetAnimation("on", "port_g_<a>_<anim>");
                SetColorOfLayer("port_f_<a>_<anim>", PURPLE_COLOR);
                SetColorOfLayer("port_g_<a>_<anim>", PURPLE_COLOR);
                break;
        }
    }

    /// <summary>
    /// Selection uses GREEN, which the hover handlers leave alone, so hovering does not clear a
    /// selection.
    /// </summary>
    public void SetSelected(bool selected)
    {
        if (selected)
        {
            SetHighlight(Highlight.GREEN);
        }
        else
        {
            SetHighlight(Highlight.OFF);
        }

        drugButton.SetSelected(selected);
    }

    public void SetExport()
    {
        state = State.EXPORT;
        SetAnimation("open", "port_b_<a>_<anim>");
    }

    /// <summary>
    /// Returns "Importing" whatever the state.
    /// </summary>
    public string GetStatus()
    {
        return "Importing";
    }

    public void OnHoverOver()
    {
        // Hovering only lights an unhighlighted socket, so it does not overwrite green or purple.
        if (currentHighlight == Highlight.OFF)
        {
            SetHighlight(Highlight.WHITE);
            BigPharmaBase.backbone.soundBox.PlaySound("socket_hover");
        }
    }

    public void OnHoverOut()
    {
        // Only the white hover highlight is removed on hover out.
        if (currentHighlight == Highlight.WHITE)
        {
            SetHighlight(Highlight.OFF);
        }
    }

    /// <summary>
    /// Only the first outward connection is examined. (d + 2) % 4 flips the direction to the
    /// neighbour's side; for example, 1 becomes 3.
    /// </summary>
    private void Disconnected()
    {
        state = State.NONE;
        GetConnectionCoordsOut(out List<Coord> adjacentCoords, out List<int> adjacentDirections);
        Equipment equipment = BigPharmaBase.backbone.grid.equipment[adjacentCoords[0]];
        if (equipment == null)
        {
            return;
        }

        // The neighbour is notified only if it has an IO tile facing back and reports itself
        // disconnectable.
        IOTile adjacentIO = equipment.GetInputOutputAtCoordBuild(adjacentCoords[0], (adjacentDirections[0] + 2) % 4);
        if (adjacentIO != null)
        {
            IDisconnectable disconnectable = equipment as IDisconnectable;
            if (disconnectable != null && disconnectable.IsDisconnectable())
            {
                disconnectable.DisconnectedFrom((adjacentDirections[0] + 2) % 4);
            }
        }
    }

    public virtual void DisconnectedFrom(int d)
    {
        // Importing sockets ignore disconnection, so a configured spec keeps them open.
        if (state != State.IMPORT)
        {
            state = State.NONE;
            SetAnimation("close", "port_b_<a>_<anim>");
            drugButton.gameObject.SetActive(false);
            drugButton.RemoveToolCallback();
            drugButton.flown = false;
        }
    }

    /// <summary>
    /// A socket counts as disconnectable only while it has no drug spec.
    /// </summary>
    public bool IsDisconnectable()
    {
        return drugSpec == null;
    }

    public int GetState()
    {
        return (int)state;
    }

    /// <summary>
    /// GetState values, for comparing with the int it returns.
    /// </summary>
    public static class SpawnState
    {
        public const int Neither = (int)State.NONE;
    }

    public override void AddDrug(Drug drug, IOTile inputTile)
    {
        // A delivered drug that was never sold is recycled and replaced.
        if (inputDrug != null)
        {
            Debug.LogWarning("Warning: Haven't sold old input drug yet");
            inputDrug.Recycle();
        }

        inputDrug = drug;
    }

    public override bool IsDirectionHard()
    {
        return true;
    }

    public override Drug GetOutputDrug(IOTile iot)
    {
        return outputDrug;
    }

    public override Full IsFull(IOTile inputTile)
    {
        // Only an export socket holding an unsold drug refuses input. Import sockets always report
        // EMPTY.
        if (state == State.EXPORT && inputDrug != null)
        {
            return Full.HARD_FULL;
        }

        return Full.EMPTY;
    }

    public override void ClearOutputDrug(IOTile iot)
    {
        outputDrug = null;
    }

    /// <summary>
    /// Both drug slots are recycled on removal, after the base removal.
    /// </summary>
    public override void OnRemove()
    {
        base.OnRemove();
        if (inputDrug != null)
        {
            inputDrug.Recycle();
            inputDrug = null;
        }

        if (outputDrug != null)
        {
            outputDrug.Recycle();
            outputDrug = null;
        }
    }

    /// <summary>
    /// Recycles the same slots as OnRemove, without the base removal.
    /// </summary>
    public override void DeleteDrugs()
    {
        if (inputDrug != null)
        {
            inputDrug.Recycle();
            inputDrug = null;
        }

        if (outputDrug != null)
        {
            outputDrug.Recycle();
            outputDrug = null;
        }
    }
}
