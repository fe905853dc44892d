/*
 * Loads the button prompt prefab on first use of the class; the field stays null if the resource
 * is missing.
 */
using UnityEngine;

namespace EvbeNia.Utilities {
    static class UIPrefabs {
        public static GameObject buttonPromptPrefab;

        static UIPrefabs() {
            buttonPromptPrefab = Resources.Load("Prefabs/UIPrefabs/PROMPT_A_button") as GameObject;
        }
    }
}
