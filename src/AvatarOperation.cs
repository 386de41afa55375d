// 0 is an item selected: worn in the shop list, to be bought in the checkout list; 1 is unselected.
public enum AvatarOperation
{
    Wear = 0,
    Buy = 0,
}
