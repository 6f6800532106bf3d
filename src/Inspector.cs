/*
 * Shows one of three child panels for the selected equipment: the port panel for a socket with a
 * drug spec, the drug panel for an empty socket or a belt carrying a drug, and the machine panel
 * for a machine. Setting selected refreshes at once with onClick true; Update refreshes every
 * frame with onClick false.
 */
using UnityEngine;

public class Inspector : MonoBehaviour 
{
	private Equipment _selected;
	private IDrug iDrug;
	private IPort iSocket;
	public IMachine iMachine;
	
	private void Start () 
	{
		iDrug = transform.FindChild("IDrug").GetComponent<IDrug>();
		iDrug.gameObject.SetActive(false);
		
		iSocket = transform.FindChild("IPort").GetComponent<IPort>();
		iSocket.gameObject.SetActive(false);
		
		iMachine = transform.FindChild("IMachine").GetComponent<IMachine>();
		iMachine.gameObject.SetActive(false);
	}
	
	public Equipment selected
	{
		get
		{
			return _selected;
		}
		set
		{
			_selected = value;
			UpdateInspector(true);
		}
	}
	
	private void Update () 
	{
		UpdateInspector(false);
	}
	
	private void UpdateInspector(bool onClick)
	{
		if(selected != null)
		{
			// Exact type checks here and for Machine, so subclasses fall through; selections of
			// any other type leave the panels as they were.
			if(selected.GetType() == typeof(Socket))
			{
				Socket socket = (Socket)selected;
				if(socket.drugSpec != null)
				{
					iSocket.gameObject.SetActive(true);
					iSocket.SetSocket(socket);
					iDrug.gameObject.SetActive(false);
				}
				else
				{
					iDrug.gameObject.SetActive(true);
					iDrug.SetDrug(socket);
					iSocket.gameObject.SetActive(false);
				}
				iMachine.gameObject.SetActive(false);
			}
			else if(selected.IsOfTypeOrSubtype(typeof(Belt)) && onClick)
			{
				Drug drug = selected.GetOutputDrug(null);
				if(drug == null)
				{
					drug = ((Belt)selected).GetInputDrug();
				}
				
				if(drug != null)
				{
					iDrug.gameObject.SetActive(true);
					iDrug.SetDrug(drug);
				}
				else
				{
					HideAll();
				}
				iSocket.gameObject.SetActive(false);
				iMachine.gameObject.SetActive(false);
			}
			else if(selected.GetType() == typeof(Machine))
			{
				Machine machine = (Machine)selected;
				iMachine.gameObject.SetActive(true);
				iMachine.SetMachine(machine);
				iSocket.gameObject.SetActive(false);
				iDrug.gameObject.SetActive(false);
			}
		}
		else
		{
			HideAll();
		}
	}
	private void HideAll()
	{
		iDrug.gameObject.SetActive(false);
		iSocket.gameObject.SetActive(false);
		iMachine.gameObject.SetActive(false);
	}
}
