/*
 * Lays out its widgets top to bottom through position and spacing calls (StartLayout, SetText,
 * NextLine, Spacer, SetAnyTransform), then sizes the background to the height reached. Both
 * SetDrug overloads go through the private Show, except for a socket that has not sold anything
 * yet. That case shows only the title line and hides the other widgets. Awake must run first,
 * since it finds the child widgets, puts an effect column in place of its placeholder and
 * allocates the column positions.
 */
using UnityEngine;

/// <summary>
/// Drug panel of the inspector. It shows a drug picked up from a belt, or the last drug an export
/// socket sold (the socket keeps a copy of its details at the sale).
/// </summary>
public class IDrug : CleverGUI
{
	/// <summary>
	/// Panel width before scaling. The background width works out to NATIVE_WIDTH * scale * 100.
	/// </summary>
	private const float NATIVE_WIDTH = 3.080F;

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

	private tk2dSprite drugBase;
	private tk2dSprite drugColor;
	private tk2dTextMesh drugName;
	private tk2dTextMesh value;
	private tk2dTextMesh valueValue;
	private tk2dTextMesh rawCost;
	private tk2dTextMesh rawCostValue;
	private tk2dTextMesh processCost;
	private tk2dTextMesh processCostValue;

	private EffectColumn effectColumn;

	private void Awake ()
	{
		drugBase = transform.Find("DrugBase").GetComponent<tk2dSprite>();
		drugColor = transform.Find("DrugColor").GetComponent<tk2dSprite>();
		drugName = transform.Find("DrugName").GetComponent<tk2dTextMesh>();
		value = transform.Find("Value").GetComponent<tk2dTextMesh>();
		valueValue = transform.Find("ValueValue").GetComponent<tk2dTextMesh>();
		rawCost = transform.Find("RawCost").GetComponent<tk2dTextMesh>();
		rawCostValue = transform.Find("RawCostValue").GetComponent<tk2dTextMesh>();
		processCost = transform.Find("ProcessCost").GetComponent<tk2dTextMesh>();
		processCostValue = transform.Find("ProcessCostValue").GetComponent<tk2dTextMesh>();

		effectColumn = BigPharmaBase.backbone.CreateEffectColumn();
		effectColumn.gameObject.SwapForPlaceholder(transform.Find("PropertySquarePlaceholder").gameObject);

		// Four column positions, indexed by the column number passed to SetText and
		// SetAnyTransform (0 to 3).
		columnX = new float[4];
		scale = EffectItem.WIDTH_SCALE;
	}

	/// <summary>
	/// A drug on a belt, valued as the player would sell it now.
	/// </summary>
	public void SetDrug(Drug drug)
	{
		Show(drug.name, drug.GetDisplayType(), drug.type, drug.effects, drug.concentration, drug.combinedValue, drug.rawCost, drug.processCost);
	}

	/// <summary>
	/// The last drug the socket sold, with the price it fetched. Before the first sale only the
	/// title line is shown.
	/// </summary>
	public void SetDrug(Socket socket)
	{
		if (socket.effects == null)
		{
			// With effects still null there is nothing to show, so the panel shrinks to the title
			// and a spacer.
			StartLayout();
			SetText(drugName, 0, BigPharmaBase.SS("&nodrugsold>"));
			NextLine(drugName);
			Spacer(0.2F, true);
			SetVisible(false);
			// Same sizing as at the end of Show, so the background fits the single line instead of
			// the last full drug.
			background.dimensions = new Vector2(NATIVE_WIDTH * scale, -GetHeight()) * 100F;
			return;
		}
		// A socket that sold packed drugs shows the box sprite, while the effect column below
		// still gets the socket's own type.
		Drug.Type displayType = socket.nPacked > 0 ? Drug.Type.BOX : socket.type;
		Show(socket.name, displayType, socket.type, socket.effects, socket.concentration, socket.combinedValueAtSale, socket.rawCost, socket.processCost);
	}

	private void StartLayout()
	{
		// Resets the layout cursor so each refill starts at the top; without it, rows would move
		// further down on every call.
		y = 0.0F;
		// (column - NATIVE_WIDTH) * scale, as in the other inspector panels.
		columnX[0] = (0.15F - NATIVE_WIDTH) * scale;
		// Worked example with scale 1: (1.54 - 3.08) = -1.54, so every column is offset back from
		// NATIVE_WIDTH.
		columnX[1] = (1.54F - NATIVE_WIDTH) * scale;
		columnX[2] = (2.79F - NATIVE_WIDTH) * scale;
		columnX[3] = (0.79F - NATIVE_WIDTH) * scale;
		Spacer();
	}

	private void SetVisible(bool visible)
	{
		drugBase.gameObject.SetActive(visible);
		drugColor.gameObject.SetActive(visible);
		effectColumn.gameObject.SetActive(visible);
		value.gameObject.SetActive(visible);
		valueValue.gameObject.SetActive(visible);
		rawCost.gameObject.SetActive(visible);
		rawCostValue.gameObject.SetActive(visible);
		processCost.gameObject.SetActive(visible);
		processCostValue.gameObject.SetActive(visible);
	}

	private void Show(string name, Drug.Type displayType, Drug.Type type, Effect[] effects, int concentration, int saleValue, int raw, int process)
	{
		StartLayout();
		// Undoes the hiding left by the no-sale case of SetDrug(Socket).
		SetVisible(true);

		SetText(drugName, 0, name.ToUpper());
		NextLine(drugName);
		Spacer(0.9F, true);

		// The base and colour sprites share one name prefix taken from the display type. Only the
		// colour layer is tinted from the effects and concentration.
		string drugPrefix = Drug.NAME_FROM_TYPE[displayType];
		drugBase.SetSprite(drugPrefix + "_base_highres_0000");
		drugColor.SetSprite(drugPrefix + "_colour_highres_0000");
		drugColor.color = TWMath.CalculateColorFromEffects(effects, concentration);
		SetAnyTransform(drugBase.transform, 1);
		SetAnyTransform(drugColor.transform, 1);

		Spacer(0.9F, true);

		effectColumn.SetEffects(effects, concentration, type);
		SetAnyTransform(effectColumn.transform, 3);
		Spacer(EffectColumn.HEIGHT, false);
		Spacer(0.2F, true);

		SetText(value, 0, BigPharmaBase.SS("&salevalue>"));
		SetText(valueValue, 2, BigPharmaBase.SS("&$>" + saleValue));
		NextLine(value);
		SetText(rawCost, 0, BigPharmaBase.SS("&rawcost>"));
		SetText(rawCostValue, 2, BigPharmaBase.SS("&$>" + raw));
		NextLine(rawCost);
		SetText(processCost, 0, BigPharmaBase.SS("&processcost>"));
		SetText(processCostValue, 2, BigPharmaBase.SS("&$>" + process));
		NextLine(processCost);
		Spacer(0.2F, true);

		// Sized after all rows are placed, so the background covers every line and spacer laid out
		// above.
		background.dimensions = new Vector2(NATIVE_WIDTH * scale, -GetHeight()) * 100F;
	}
}
