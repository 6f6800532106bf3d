/*
 * Fills the inspector panel for a socket that holds a drug spec: its name, the drug picture tinted
 * from its effects, an effect column, the ingredient cost and a stop button. Awake finds the child
 * widgets once and subscribes the stop button. SetSocket resets y to 0, lays the rows out top to
 * bottom with inherited layout helpers and finally sizes the background to the resulting height.
 * Stop clears the socket's drug spec.
 */
using UnityEngine;

public class IPort : CleverGUI
{
	private const float NATIVE_SCREEN_WIDTH = 1920;
	private const float NATIVE_WIDTH = 3.080F;
	private const float NATIVE_COLUMN_0 = 0.15F;
	private const float NATIVE_COLUMN_1 = 0.09F;
	private const float NATIVE_COLUMN_2 = 0.79F;
	private const float NATIVE_COLUMN_3 = 2.79F;
	private const float NATIVE_COLUMN_4 = 1.54F;
	private const float NATIVE_COLUMN_5 = 1.54F;
	
	private tk2dSlicedSprite _background;
	public tk2dSlicedSprite background
	{
		get
		{
			if (_background == null)
			{
				_background = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			return _background;
		}
	}
	
	private Socket socket;
	
	private tk2dSprite drugBase;
	private tk2dSprite drugColor;
	private tk2dTextMesh drugName;
	private tk2dTextMesh rawCost;
	private tk2dTextMesh rawCostValue;
	private tk2dUIUpDownHoverButton stopButton;
	
	private EffectColumn effectColumn;
	
	private void Awake () 
	{
		drugBase = transform.FindChild("DrugBase").GetComponent<tk2dSprite>();
		drugColor = transform.FindChild("DrugColor").GetComponent<tk2dSprite>();
		drugName = transform.FindChild("DrugName").GetComponent<tk2dTextMesh>();
		rawCost = transform.FindChild("RawCost").GetComponent<tk2dTextMesh>();
		rawCostValue = transform.FindChild("RawCostValue").GetComponent<tk2dTextMesh>();
		
		stopButton = transform.FindChild("StopButton").GetComponent<tk2dUIUpDownHoverButton>();
		stopButton.uiItem.OnClick += Stop;
		
		// The effect column comes from the backbone and takes the placeholder's place in the
		// hierarchy.
		effectColumn = BigPharmaBase.backbone.CreateEffectColumn();
		effectColumn.gameObject.SwapForPlaceholder(transform.FindChild("PropertySquarePlaceholder").gameObject);
		
		columnX = new float[6];
		scale = EffectItem.WIDTH_SCALE;
	}
	
	public void SetSocket(Socket newSocket)
	{
		socket = newSocket;
		
		y = 0.0F;
		// Offsets are measured back from the native width, so all are negative: column 0 is (0.15
		// - 3.08) = -2.93 before scaling.
		columnX[0] = (NATIVE_COLUMN_0 - NATIVE_WIDTH) * scale;
		columnX[1] = (NATIVE_COLUMN_1 - NATIVE_WIDTH) * scale;
		columnX[2] = (NATIVE_COLUMN_2 - NATIVE_WIDTH) * scale;
		columnX[3] = (NATIVE_COLUMN_3 - NATIVE_WIDTH) * scale;
		columnX[4] = (NATIVE_COLUMN_4 - NATIVE_WIDTH) * scale;
		columnX[5] = (NATIVE_COLUMN_5 - NATIVE_WIDTH) * scale;
		
		drugName.gameObject.SetActive(true);
		
		effectColumn.gameObject.SetActive(true);
		
		rawCost.gameObject.SetActive(true);
		
		rawCostValue.gameObject.SetActive(true);
		
		stopButton.gameObject.SetActive(true);
		
		DrugSpec spec = socket.drugSpec;
		
		Spacer();
		
		SetText(drugName,5,spec.name.ToUpper());
		NextLine(drugName);
		Spacer(0.9F, true);
		
		string drugPrefix = Drug.NAME_FROM_TYPE[socket.drugSpec.type];
		drugBase.SetSprite(drugPrefix+"_base_highres_0000");
		drugColor.SetSprite(drugPrefix+"_colour_highres_0000");
		drugColor.color = TWMath.CalculateColorFromEffects(socket.drugSpec.effects,socket.drugSpec.concentration);
		SetAnyTransform(drugBase.transform,4);
		SetAnyTransform(drugColor.transform,4);
		
		Spacer(0.9F, true);
		
		effectColumn.SetEffects(spec.effects,spec.concentration,spec.type);
		SetAnyTransform(effectColumn.transform,1);
		Spacer(EffectColumn.HEIGHT, false);
		Spacer(0.2F, true);
		
		SetText(rawCost,0);
		// Shown cost is the market value less the player's ingredient discount, e.g. 10 * (1 -
		// 0.2) = 8, wrapped and passed through SS.
		SetText(rawCostValue,3,BigPharmaBase.SS("&$>"+(BigPharmaBase.backbone.marketSimulator.GetCurrentValue(spec)*(1F-BigPharmaBase.backbone.currentGame.playerResearch.GetIngredientDiscount(spec.ingredientNumber)))));
		NextLine(rawCost);
		Spacer(0.2F, true);
		
		// When the ingredients tab is disabled the stop button is hidden and a shorter 0.3 gap
		// replaces the button row.
		if(BigPharmaBase.backbone.gameGUI != null && BigPharmaBase.backbone.gameGUI.ingredientsTabDisabled)
		{
			stopButton.gameObject.SetActive(false);
			Spacer(0.3F,true);
		}
		else
		{
			SetAnyTransform(stopButton.transform,2);
			Spacer(0.6F, true);
		}
		
		// Width is the native 3.08 times scale and height is the negated GetHeight, both
		// multiplied by 100 together.
		background.dimensions = new Vector2(NATIVE_WIDTH*scale,-GetHeight())*100F;
	}
	
	private void Stop()
	{
		// Clearing the socket's drug spec makes the Inspector switch to its drug panel for this
		// socket on its next update.
		stopButton.ButtonHoverOut();
		BigPharmaBase.backbone.toolPicker.selectTool.selected = null;
		socket.SetDrugSpec(null);
	}
}
