/*
 * Derives from PauseScreen without adding members; all behaviour is inherited.
 */
using UnityEngine;

namespace Battle.Main
{
    public class ContinueScreen : PauseScreen
    {
        public ContinueScreen()
        {
        }
    }
}
