// Stand-in for the Vectrosity line library: VectorLine, LineType and Joins. Nothing is drawn; a line
// holds its points, width, colour and the transform it is drawn by.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType {
		Continuous,
		Discrete,
		Points
	}

	public enum Joins {
		Fill,
		Weld,
		None
	}

	public class VectorLine {
		public string name;
		public List<Vector3> points3;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Color color = Color.white;
		public Transform drawTransform;
		// Set by Draw3DAuto: the line is redrawn every frame.
		public bool isAutoDrawing;

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins) {
			this.name = name;
			points3 = points;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		public void Draw3DAuto() {
			isAutoDrawing = true;
		}
	}
}
