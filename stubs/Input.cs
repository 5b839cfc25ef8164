// Engine stand-in: a plain replacement for the Unity input system. The host and the tests press,
// hold and release its actions. It is not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static InputActionAsset asset;

        /// <summary>
        /// The project's actions asset, read from InputSystem_Actions.inputactions beside the
        /// program.
        /// </summary>
        public static InputActionAsset actions
        {
            get => asset ??= InputActionAsset.FromJson(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions")));
            set => asset = value;
        }

        internal static void EndFrame()
        {
            foreach (var action in asset?.Actions ?? new())
            {
                action.EndFrame();
            }
        }
    }

    public class InputActionAsset : ScriptableObject
    {
        internal List<InputAction> Actions { get; } = new();

        /// <summary>
        /// Reads the names of the actions of every map.
        /// </summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            foreach (var map in JsonDocument.Parse(json).RootElement.GetProperty("maps").EnumerateArray())
            {
                foreach (var action in map.GetProperty("actions").EnumerateArray())
                {
                    asset.Actions.Add(new InputAction { name = action.GetProperty("name").GetString() });
                }
            }
            return asset;
        }

        public InputAction FindAction(string actionNameOrId)
        {
            return Actions.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class InputAction
    {
        private bool pressed;
        private bool pressedThisFrame;
        private bool releaseAfterFrame;
        private Vector2 value;

        public string name { get; init; }

        public bool IsPressed() => pressed;
        public bool WasPressedThisFrame() => pressedThisFrame;
        public T ReadValue<T>() where T : struct => (T)(object)(pressed ? value : Vector2.zero);

        /// <summary>
        /// Stand-in setter: holds the action, with a value for a stick or composite; a press is
        /// released after the next frame.
        /// </summary>
        public void Hold(Vector2 input, bool press = false)
        {
            pressedThisFrame |= !pressed;
            pressed = true;
            value = input;
            releaseAfterFrame = press;
        }

        public void Release()
        {
            pressed = false;
        }

        internal void EndFrame()
        {
            pressedThisFrame = false;
            if (releaseAfterFrame)
            {
                releaseAfterFrame = false;
                Release();
            }
        }
    }
}
