// Stands in for the car sample's skid-mark script: it keeps the marks in a fixed ring and draws nothing.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	public struct Mark
	{
		public Vector3 position, normal;
		public float intensity;
		/// <summary>The mark that this one joins, or -1.</summary>
		public int lastIndex;
	}

	public readonly Mark[] marks = new Mark[256];
	/// <summary>How many marks have been laid.</summary>
	public int laid;

	/// <summary>Lays a mark joined to the mark at lastIndex and returns the new mark's index.</summary>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = laid++ % marks.Length;
		marks[index] = new Mark { position = pos, normal = normal, intensity = intensity, lastIndex = lastIndex };
		return index;
	}
}
