using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A stack of screens on the root canvas. Screens are made from their prefab path when pushed and
    /// destroyed when popped. Pushed behind, a screen goes under the top one (which stays on top).
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        /// <summary>
        /// The size the canvas is laid out for; the screen is scaled to it.
        /// </summary>
        private static readonly Vector2 CANVAS_RESOLUTION = new Vector2(750, 1334);

        private readonly List<Screen> m_screens = new List<Screen>();
        private Canvas m_canvas;

        protected override void Init()
        {
        }

        public void SetRootCanvas(Canvas canvas)
        {
            m_canvas = canvas;
        }

        public Canvas GetCanvas()
        {
            return m_canvas;
        }

        public Vector2 GetCanvasResolution()
        {
            return CANVAS_RESOLUTION;
        }

        /// <summary>
        /// The screens from the bottom of the stack to the top.
        /// </summary>
        public List<Screen> GetScreens()
        {
            m_screens.RemoveAll(screen => screen == null);
            return new List<Screen>(m_screens);
        }

        public Screen PushScreen(string path, bool pushBehind)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debugger.Error("PushScreen() - no screen prefab at " + path, (int)SharedSystems.Systems.SCREEN_MANAGER);
                return null;
            }

            m_screens.RemoveAll(screen => screen == null);
            GameObject screenObject = Instantiate(prefab, m_canvas != null ? m_canvas.transform : null);
            Screen newScreen = screenObject.GetComponent<Screen>();
            if (pushBehind && m_screens.Count > 0)
            {
                Screen top = m_screens[m_screens.Count - 1];
                screenObject.transform.SetSiblingIndex(top.transform.GetSiblingIndex());
                m_screens.Insert(m_screens.Count - 1, newScreen);
            }
            else
            {
                m_screens.Add(newScreen);
            }
            return newScreen;
        }

        public Screen ReplaceScreen(string path, bool pushBehind)
        {
            PopScreen();
            return PushScreen(path, pushBehind);
        }

        public Screen ReplaceAllScreens(string path)
        {
            foreach (Screen screen in m_screens)
            {
                if (screen != null)
                {
                    Destroy(screen.gameObject);
                }
            }
            m_screens.Clear();
            return PushScreen(path, false);
        }

        public void PopScreen()
        {
            m_screens.RemoveAll(screen => screen == null);
            if (m_screens.Count == 0)
            {
                return;
            }
            Screen top = m_screens[m_screens.Count - 1];
            m_screens.RemoveAt(m_screens.Count - 1);
            Destroy(top.gameObject);
        }
    }
}
