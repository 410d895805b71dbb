// Stand-in for the Facebook plug-in's ResultLogger: prints a result to the console.
using UnityEngine;

public static class ResultLogger
{
    public static void logObject(object result)
    {
        Debug.Log(result);
    }
}
