/*
 * Pairs a scene number with whether the tutorial is on; Unity serializes both fields, and nothing
 * in the class changes them after construction.
 */
using UnityEngine;

namespace EvbeNia {
    [System.Serializable]
    public class LoadedSceneAttributes {
        
        [SerializeField]
        private int sceneNumber;
        
        [SerializeField]
        private bool tutorialEnabled;

        public LoadedSceneAttributes(int _number, bool _withTutorial) {
            sceneNumber = _number;
            tutorialEnabled = _withTutorial;
        }

        public int SceneNumber
        {
            get
            {
                return sceneNumber;
            }
        }

        public bool TutorialEnabled
        {
            get
            {
                return tutorialEnabled;
            }
        }
    }
}
