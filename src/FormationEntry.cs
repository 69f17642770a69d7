/*
 * Holds one lineup slot parsed from JSON: the player's name, position string, shirt number and
 * integer X and Y placement.
 */
using SimpleJSON;

public class FormationEntry
{
    public string PlayerName;
    public string PlayerPosition;
    public int ShirtNumber;
    public int PosX;
    public int PosY;

    public FormationEntry(JSONNode data)
    {
        PlayerName = data["playerName"];
        PlayerPosition = data["playerPosition"];
        ShirtNumber = data["shirtNumber"].AsInt;
        PosX = data["posX"].AsInt;
        PosY = data["posY"].AsInt;
    }
}
