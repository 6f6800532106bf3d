/*
 * Fills the inspector panel for a machine: title, status, efficiency, icon, description, process
 * cost and time, plus controls that appear only for machines that support them. Awake finds the
 * child widgets and hooks up the swap button. SetMachine resets y and lays the rows out top to
 * bottom with inherited layout helpers, then gives the reactor the value of GetHeight and sizes
 * the background. Optional controls are hidden rather than laid out, so they take no vertical
 * space.
 */
using UnityEngine;

public class IMachine : CleverGUI
{
	private const float NATIVE_SCREEN_WIDTH = 1920;
	private const float NATIVE_WIDTH = 6.160F;
	private const float NATIVE_COLUMN_0 = 0.15F;
	private const float NATIVE_COLUMN_1 = 0.86F;
	private const float NATIVE_COLUMN_2 = 2.69F;
	private const float NATIVE_COLUMN_3 = 1.54F;
	private const float NATIVE_COLUMN_4 = 2.54F;
	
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
	
	private Machine machine;
	
	private tk2dTextMesh title;
	private tk2dTextMesh status;
	private tk2dSprite icon;
	private tk2dTextMesh desc;
	private tk2dTextMesh efficiency;
	private tk2dTextMesh processCost;
	private tk2dTextMesh processCostValue;
	private tk2dTextMesh processTime;
	private tk2dTextMesh processTimeValue;
	
	private tk2dUIUpDownHoverButton swapInputs;
	
	private SequencerDropdown sequencerDropdown; 
	private ShakerDropdown shakerDropdown;
	private CentrifugeSwapper centrifugeSwapper;
	
	public Reactor reactor;

	/// <summary>
	/// Efficiency text uses the first color only at exactly 100 and the second for any other value.
	/// </summary>
	private static Color PERFECT_EFFICIENCY = TWMath.ColorFromHex(0xffd700ff);
	private static Color IMPERFECT_EFFICIENCY = TWMath.ColorFromHex(0x9c2f7fff);
	
	private void Awake () 
	{
		title = transform.FindChild("Title").GetComponent<tk2dTextMesh>();
		status = transform.FindChild("Status").GetComponent<tk2dTextMesh>();
		icon = transform.FindChild("Icon").GetComponent<tk2dSprite>();
		desc = transform.FindChild("Desc").GetComponent<tk2dTextMesh>();
		efficiency = transform.FindChild("Efficiency").GetComponent<tk2dTextMesh>();
		processCost = transform.FindChild("ProcessCost").GetComponent<tk2dTextMesh>();
		processCostValue = transform.FindChild("ProcessCostValue").GetComponent<tk2dTextMesh>();
		processTime = transform.FindChild("ProcessTime").GetComponent<tk2dTextMesh>();
		processTimeValue = transform.FindChild("ProcessTimeValue").GetComponent<tk2dTextMesh>();
		reactor = transform.FindChild("Reactor").GetComponent<Reactor>();
		
		swapInputs = transform.FindChild("SwapInputs").GetComponent<tk2dUIUpDownHoverButton>();
		// SwapInputs is subscribed once here and acts on whichever machine was set last.
		swapInputs.uiItem.OnClick += SwapInputs;
		
		sequencerDropdown = transform.FindChild("Sequencer").GetComponent<SequencerDropdown>();
		shakerDropdown = transform.FindChild("Shaker").GetComponent<ShakerDropdown>();
		centrifugeSwapper = transform.FindChild("Centrifuge").GetComponent<CentrifugeSwapper>();
		
		columnX = new float[6];
		scale = EffectItem.WIDTH_SCALE;
	}
	
	public void SetMachine(Machine machine)
	{
		this.machine = machine;
		
		y = 0.0F;
		// Each column is (NATIVE_COLUMN_n - NATIVE_WIDTH) * scale, e.g. 0.15 - 6.16 = -6.01.
		columnX[0] = (NATIVE_COLUMN_0 - NATIVE_WIDTH) * scale;
		columnX[1] = (NATIVE_COLUMN_1 - NATIVE_WIDTH) * scale;
		columnX[2] = (NATIVE_COLUMN_2 - NATIVE_WIDTH) * scale;
		columnX[3] = (NATIVE_COLUMN_3 - NATIVE_WIDTH) * scale;
		columnX[4] = (NATIVE_COLUMN_4 - NATIVE_WIDTH) * scale;
		
		Spacer(0.34F,true);
		
		// The equipment id, wrapped for SS, is upper-cased for the title; the same id names the
		// icon sprite.
		SetText(title,0,BigPharmaBase.SS("&"+machine.equipmentSpec.id+">").ToUpper());
		NextLine(title);
		Spacer(0.09F,true);
		
		SetText(status,0,machine.GetStatus());
		SetText(efficiency,4,machine.efficiency+"%");
		if(machine.efficiency == 100)
		{
			efficiency.color = PERFECT_EFFICIENCY;
		}
		else
		{
			efficiency.color = IMPERFECT_EFFICIENCY;
		}
		
		Spacer(0.25F,true);
		
		Spacer(1F,true);
		
		SetAnyTransform(icon.transform,3);
		icon.SetSprite(machine.equipmentSpec.id);
		Spacer(1F,true);
		
		string descString = Machine.GetDescText(machine.equipmentSpec);
		SetText(desc,0,descString);
		NextLine(desc);
		Spacer(0.19F,true);
		
		SetText(processCost,0);
		// Cost and tick count come from player research for this spec rather than from the machine
		// itself.
		SetText(processCostValue,2,BigPharmaBase.SS("&$>"+BigPharmaBase.backbone.currentGame.playerResearch.GetMachineProcessCost(machine.equipmentSpec)));
		NextLine(processCost);
		
		SetText(processTime,0);
		SetText(processTimeValue,2,""+BigPharmaBase.backbone.currentGame.playerResearch.GetMachineProcessTicks(machine.equipmentSpec));
		NextLine(processTime);
		
		Spacer(0.18F,true);
		
		// Each optional control gets a 0.1 gap before it and its own height after, so later rows
		// and the background grow only when it is shown.
		if(machine.equipmentSpec.mixer != null)
		{
			Spacer(0.1F,true);
			swapInputs.gameObject.SetActive(true);
			SetAnyTransform(swapInputs.transform,1);
			Spacer(0.09F,true);
		}
		else
		{
			swapInputs.gameObject.SetActive(false);
		}
		
		if(machine.equipmentSpec.processor != null && machine.equipmentSpec.processor.chooseConc != null)
		{
			sequencerDropdown.gameObject.SetActive(true);
			Spacer(0.1F,true);
			SetAnyTransform(sequencerDropdown.transform,0);
			Spacer(0.72F,true);
			
			// Init runs after the control is positioned and shown.
			sequencerDropdown.Init(machine);
		}
		else
		{
			sequencerDropdown.gameObject.SetActive(false);
		}
		
		// The shaker choice appears only for rotators once the shakerRotations research value
		// exceeds 1.
		if(machine.equipmentSpec.rotator != null && BigPharmaBase.backbone.currentGame.playerResearch.GetIntValuesById("shakerRotations") > 1)
		{
			shakerDropdown.gameObject.SetActive(true);
			Spacer(0.1F,true);
			SetAnyTransform(shakerDropdown.transform,0);
			Spacer(0.8F,true);
			
			shakerDropdown.Init(machine);
		}
		else
		{
			shakerDropdown.gameObject.SetActive(false);
		}
		
		if(machine.equipmentSpec.swapper)
		{
			centrifugeSwapper.gameObject.SetActive(true);
			Spacer(0.1F,true);
			SetAnyTransform(centrifugeSwapper.transform,0);
			Spacer(2.5F,true);
			
			centrifugeSwapper.Init(machine);
		}
		else
		{
			centrifugeSwapper.gameObject.SetActive(false);
		}
		
		// The reactor gets the panel height measured after every row is placed.
		reactor.SetMachine(machine,GetHeight());
		
		// Width is 616 times scale; height is the larger of the laid-out height (-y * 100) and the
		// reactor background's height, so the panel never ends shorter than the reactor.
		background.dimensions = new Vector2(NATIVE_WIDTH*100F*scale,Mathf.Max(-y*100F,reactor.background.dimensions.y));
	}
	
	private void SwapInputs()
	{
		// machine is null until SetMachine has run, so a click before then does nothing.
		if(machine != null)
		{
			machine.SwapInputs();
		}
	}
}
