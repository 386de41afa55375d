/*
 * Holds an integer grid coordinate that Unity can serialize, with component-wise addition,
 * subtraction and equality.
 */
using System;
using UnityEngine;

[Serializable]
public struct Tile2 {
  public int x;
  public int y;

  public Tile2(int x, int y) {
    this.x = x;
    this.y = y;
  }

  /// <summary>
  /// Builds a new (0,0) value on each access rather than storing one.
  /// </summary>
  public static Tile2 zero => new Tile2(0, 0);
  public override string ToString() => $"({x},{y})";
  public bool Equals(Tile2 tile) => tile.x == x && tile.y == y;
  public static Tile2 operator -(Tile2 a, Tile2 b) => new Tile2(a.x - b.x, a.y - b.y);
  public static Tile2 operator +(Tile2 a, Tile2 b) => new Tile2(a.x + b.x, a.y + b.y);
}
