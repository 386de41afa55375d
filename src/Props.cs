/*
 * Plain holder pairing an item id and amount with its sprite.
 */
using UnityEngine;

public class Props
{
    public int id;
    public int amount;
    public Sprite sprite;
}
