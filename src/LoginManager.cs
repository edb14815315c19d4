/*
 * Holds a static instance field and an Inspector list of permission strings, with no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
    public static LoginManager instance;

    [Header("Facebook")]
    public List<string> perms;
}
