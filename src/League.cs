/// <summary>
/// Holds a league's id, name and country as passed to the constructor.
/// </summary>
public class League
{
    public string Id;
    public string Name;
    public string Country;

    public League(string id, string name, string country)
    {
        Id = id;
        Name = name;
        Country = country;
    }
}
