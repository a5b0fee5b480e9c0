/*
 * Turns the text of an OBJ file into a Mesh: v, vt and vn lines, and f lines whose corners are
 * v, v/vt, v//vn or v/vt/vn (1-based, negative counts back from the end). Each distinct corner
 * becomes one vertex; a polygon is split into a fan of triangles. uv and normals are set only
 * where the file gives them, and the bounds come from the vertices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ObjImporter {

	public Mesh ImportText(string objText){
		List<Vector3> positions = new List<Vector3>(), normalsIn = new List<Vector3>();
		List<Vector2> uvsIn = new List<Vector2>();
		List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		Dictionary<string, int> corners = new Dictionary<string, int>();

		foreach (string rawLine in objText.Split('\n')) {
			string[] parts = rawLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) { continue; }
			switch (parts[0]) {
			case "v":
				positions.Add(new Vector3(number(parts[1]), number(parts[2]), number(parts[3])));
				break;
			case "vt":
				uvsIn.Add(new Vector2(number(parts[1]), number(parts[2])));
				break;
			case "vn":
				normalsIn.Add(new Vector3(number(parts[1]), number(parts[2]), number(parts[3])));
				break;
			case "f":
				int[] face = new int[parts.Length - 1];
				for (int i = 1; i < parts.Length; i++) {
					if (!corners.TryGetValue(parts[i], out face[i - 1])) {
						string[] idx = parts[i].Split('/');
						face[i - 1] = corners[parts[i]] = vertices.Count;
						vertices.Add(positions[index(idx[0], positions.Count)]);
						if (idx.Length > 1 && idx[1] != "") { uvs.Add(uvsIn[index(idx[1], uvsIn.Count)]); }
						if (idx.Length > 2 && idx[2] != "") { normals.Add(normalsIn[index(idx[2], normalsIn.Count)]); }
					}
				}
				for (int i = 1; i + 1 < face.Length; i++) {
					triangles.Add(face[0]);
					triangles.Add(face[i]);
					triangles.Add(face[i + 1]);
				}
				break;
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		if (uvs.Count == vertices.Count) { mesh.uv = uvs.ToArray(); }
		if (normals.Count == vertices.Count) { mesh.normals = normals.ToArray(); }
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	static float number(string s){
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// OBJ indices start at 1; a negative one counts back from the last element read so far.
	static int index(string s, int count){
		int i = int.Parse(s);
		return i < 0 ? count + i : i - 1;
	}
}
