/// <summary>
/// Plain holder for a team's id, name and abbreviation, each assigned once in the constructor.
/// </summary>
public class Team 
{
    public string Id;
    public string Name;
    public string Abbreviation;

    public Team (string id, string name, string abbreviation)
    {
        Id = id;
        Name = name;
        Abbreviation = abbreviation;
    }
}
