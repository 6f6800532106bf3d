using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists what a research project or an upgrade gives, one line per yield.
/// </summary>
public class ResearchYields : BigPharmaBase {

	private tk2dTextMesh _title;
	public tk2dTextMesh title {
		get {
			if (_title == null) {
				_title = transform.Find("Title").GetComponent<tk2dTextMesh>();
			}
			return _title;
		}
	}

	private tk2dTextMesh _text;
	public tk2dTextMesh text {
		get {
			if (_text == null) {
				_text = transform.Find("Text").GetComponent<tk2dTextMesh>();
			}
			return _text;
		}
	}

	public void SetYields(ResearchSpec.Yield[] yields, bool showTitle) {
		title.gameObject.SetActive(showTitle);
		title.text = SS("&yields>");
		text.text = DescribeYields(yields);
	}

	public static string DescribeYields(ResearchSpec.Yield[] yields) {
		string s = string.Empty;
		foreach (ResearchSpec.Yield yield in yields) {
			string line = DescribeYield(yield);
			s = s == string.Empty ? line : s + "\n" + line;
		}
		return s;
	}

	/// <summary>
	/// Ids read "kind.subject", as in "unlock_machine.pillmaker" or "process_time.pillmaker". The
	/// kind picks the string code and the subject is named in it. Float changes are percentages.
	/// </summary>
	public static string DescribeYield(ResearchSpec.Yield yield) {
		if (yield.stringValue != null) {
			return DescribeId(yield.stringValue);
		} else if (yield.intValue != null) {
			return DescribeId(yield.intValue.id, Signed(yield.intValue.change));
		} else if (yield.floatValue != null) {
			return DescribeId(yield.floatValue.id, Signed(yield.floatValue.change) + "%");
		} else if (yield.intArrayValue != null) {
			return DescribeId(yield.intArrayValue.id, string.Join(", ", System.Array.ConvertAll(yield.intArrayValue.array, i => i.ToString())));
		}
		return null;
	}

	/// <summary>
	/// The string code of the id's kind, given the values and then the subject.
	/// </summary>
	private static string DescribeId(string id, params string[] values) {
		string[] split = id.Split(new char[] { '.' }, 2);
		List<string> inserts = new List<string>(values);
		inserts.Add(split.Length > 1 ? NameSubject(split[1]) : string.Empty);
		return SS("&yield." + split[0] + ">", inserts);
	}

	/// <summary>
	/// A machine is named by its title; anything else by its own string code.
	/// </summary>
	private static string NameSubject(string subject) {
		if (backbone.store.equipmentSpecsById.ContainsKey(subject)) {
			return SS(backbone.store.equipmentSpecsById[subject].GetTitle());
		}
		return SS("&" + subject + ">");
	}

	private static string Signed(int change) {
		return (change > 0 ? "+" : "") + change;
	}
}
