/*
 * Serializable description of a routed event with expected parameter strings, used to test whether
 * a fired event's parameters match.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SerializedEvent
{
    public RoutedEvent ev;
    public List<string> parameters;

    public SerializedEvent()
    {
    }

    /// <summary>
    /// No expected parameters matches anything. Expected parameters with no actual ones, or more
    /// expected than actual, fails. The first N actual values are compared by ToString, with null
    /// read as an empty string, and a null expected entry acts as a wildcard. E.g. expected ["3",
    /// null] against [3, "x", 7] matches, since "3" equals "3", null skips "x", and 7 is ignored.
    /// </summary>
    public bool AreParametersMatch(object[] actualParams)
    {
        bool actualParamsExist = actualParams != null && actualParams.Length > 0;
        bool neededParamsExist = parameters != null && parameters.Count > 0;

        if(!neededParamsExist)
        {
            return true;
        }

        if(neededParamsExist && !actualParamsExist)
        {
            return false;
        }

        int paramsCountToCheck = parameters.Count;
        if(paramsCountToCheck > actualParams.Length)
        {
            return false;
        }

        for(int i = 0; i < paramsCountToCheck; i++)
        {
            string actualParam = actualParams[i] == null ? string.Empty : actualParams[i].ToString();
            string neededParam = parameters[i];

            // string.Compare is case-sensitive and uses the current culture.
            if (neededParam != null && string.Compare(actualParam, neededParam) != 0)
            {
                return false;
            }
        }

        return true;
    }
}
