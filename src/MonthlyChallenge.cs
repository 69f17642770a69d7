/*
 * Builds a challenge from JSON about a country's player and produces question text asking when
 * that player's first or last international match was.
 */
using System.Collections.Generic;

public class MonthlyChallenge : Challenge
{
    public string FirstName;
    public string LastName;
    public string NickName;
    public string CountryName;
    public bool IsFirstCap;

    public MonthlyChallenge(SimpleJSON.JSONNode data)
        : base(data)
    {
        CountryName = data["countryName"];
        FirstName = data["firstName"];
        LastName = data["lastName"];
        NickName = data["nickName"];
        IsFirstCap = data["firstCap"].AsBool;
    }

    public override string[] QuestionText
    {
        get
        {
            string firstCapStr = IsFirstCap ? "first" : "last";
            List<string> list = new List<string>();
            list.Add("When was the " + firstCapStr + " international match for " + CountryName + "'s legend " + FirstName + " " + LastName + "?");
            // A nickname of "NA" marks a player without one, and the last name takes the second
            // slot instead; either way the array has three entries: the question, a short name and
            // the full name.
            if (!NickName.Equals("NA"))
            {
                list.Add(NickName);
                list.Add(FirstName + " " + LastName);
            }
            else
            {
                list.Add(LastName);
                list.Add(FirstName + " " + LastName);
            }
            return list.ToArray();
        }
    }
}
