/*
 * Keeps handles to three FMOD Studio buses, looked up by GUID, and offers immediate stop and pause
 * calls on them. Init must run after the FMOD runtime is up and before any other call, since the
 * handles stay unset until then.
 */
using System;
using FMOD.Studio;
using UnityEngine;

namespace EvbeNia.SyrovanAudio {
    static class AudioUtils {
        private static FMOD.Studio.Bus masterBus;
        private static FMOD.Studio.Bus ignoreBus;
        private static FMOD.Studio.Bus inverseIgnoreBus;

        private static Guid masterBusGuid = new Guid("{8ba56f40-4a7a-4a3f-8270-b5e35839cf20}");
        private static Guid ignoreBusGuid = new Guid("{96c26532-a3fb-4d0e-ad61-8443a5a241de}");
        private static Guid inverseIgnoreBusGuid = new Guid("{1f264a2b-0e9c-4e88-9cc3-d384225b5544}");

        public static void Init() {
            FMODUnity.RuntimeManager.StudioSystem.getBusByID(masterBusGuid, out masterBus);
            FMODUnity.RuntimeManager.StudioSystem.getBusByID(ignoreBusGuid, out ignoreBus);
            FMODUnity.RuntimeManager.StudioSystem.getBusByID(inverseIgnoreBusGuid, out inverseIgnoreBus);
        }

        public static void StopAllEvents() {
            // IMMEDIATE stops every event under the master bus with no fade-out.
            masterBus.stopAllEvents(STOP_MODE.IMMEDIATE);
        }

        public static void StopInverseIgnoreBus() {
            inverseIgnoreBus.stopAllEvents(STOP_MODE.IMMEDIATE);
        }

        /// <summary>
        /// True pauses the bus and false resumes it.
        /// </summary>
        public static void PauseInverseIgnoreBus(bool value) {
            inverseIgnoreBus.setPaused(value);
        }
    }
}
