/*
 * Empty class with no members, declaring only the type in the SmartBeat namespace.
 */
using UnityEngine;
namespace SmartBeat
{
    public class SmartBeatIOSBinding
    {
    }
}
