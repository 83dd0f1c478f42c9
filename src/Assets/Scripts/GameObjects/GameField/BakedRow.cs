/*
 * Bundles a level row with its position, game object and parent transform.
 */
using UnityEngine;

public struct BakedRow {

	public Row row;
	public Vector3 pos;
	public GameObject go;
	public Transform root;

	public BakedRow(Row _row, Vector3 _pos, GameObject _go, Transform _root)
	{
		row = _row;
		pos = _pos;
		go = _go;
		root = _root;
	}
}
