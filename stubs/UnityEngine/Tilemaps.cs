// Stands in for Unity's API (UnityEngine.Tilemaps): only what ValleLia's scripts call, not Unity itself.
namespace UnityEngine.Tilemaps
{
    public class Tilemap : GridLayout { }
}
