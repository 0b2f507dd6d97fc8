using System;
using UnityEngine;

namespace UI
{
    public static class SnapShot
    {
        /// <summary>
        ///     Takes a snapshot image of a canvas defined by it's size and position relative to the
        ///     screen centre where the screen centre is the origin. Note, that this should be called at the end of the frame.
        /// </summary>
        /// <param name="origin">Canvas screen centre relative position, the origin is the screen centre.</param>
        /// <param name="width">Canvas width.</param>
        /// <param name="height">Canvas height.</param>
        /// <param name="callback">Callback containing a cloned image.</param>
        public static void TakeCanvasSnapshot(Vector2 origin, float width, float height, Action<Texture2D> callback)
        {
            // Canvas units become whole screen pixels; the int casts truncate, so the captured
            // area can be up to a pixel short on each side.
            int playerScreenWidth = CanvasSizeToScreenSizeX(width);
            int playerScreenHeight = CanvasSizeToScreenSizeY(height);

            int playerScreenOriginX = CanvasPositionToScreenPositionX(origin.x);
            int playerScreenOriginY = CanvasPositionToScreenPositionY(origin.y);

            // Create a texture for the rect in the canvas and apply it to the image.
            Texture2D playerTexture = new Texture2D(playerScreenWidth, playerScreenHeight, TextureFormat.RGB24, true);
            // ReadPixels copies from the active render target, which is why the call belongs at
            // the end of the frame. The rect's origin is its bottom-left corner in screen pixels.
            playerTexture.ReadPixels(
                new Rect(playerScreenOriginX, playerScreenOriginY, playerScreenWidth, playerScreenHeight), 0, 0);
            // Without Apply the read pixels stay on the CPU side and the texture does not show
            // them when drawn.
            playerTexture.Apply();

            // Each call hands over a newly created texture; nothing here releases it.
            callback(playerTexture);
        }

        /// <summary>
        ///     Takes a snapshot image of a canvas that is defined by a RectTransform.
        ///     WARNING: Not tested on scaled RectTransforms.
        /// </summary>
        /// <param name="rectTransform">Canvas RectTransform that specifies the size and origin.</param>
        /// <param name="callback">Callback containing a cloned image.</param>
        public static void TakeCanvasSnapshot(RectTransform rectTransform, Action<Texture2D> callback)
        {
            // Only the object's own localScale is applied; parent scales are ignored.
            Vector2 objSize = Vector2.Scale(rectTransform.rect.size, rectTransform.localScale);
            RectTransform canvasTransform =
                Core.Utils.MonoSingleton<ScreenManager>.Instance.GetCanvas().transform as RectTransform;

            // This gives the pivot's position relative to the canvas centre. Subtracting pivot
            // times size moves it to the bottom-left corner, e.g. pivot (0.5, 0.5), size 200x100
            // at (0, 0) gives (-100, -50).
            Vector2 relativePosition = canvasTransform.InverseTransformPoint(rectTransform.position);
            relativePosition = new Vector2(
                relativePosition.x - (objSize.x * rectTransform.pivot.x),
                relativePosition.y - (objSize.y * rectTransform.pivot.y));

            TakeCanvasSnapshot(relativePosition, objSize.x, objSize.y, callback);
        }

        private static int CanvasSizeToScreenSizeX(float width)
        {
            // N.B. Assumed uniform scaling, will do for now.
            return (int)(width * ScreenScalerX());
        }

        private static int CanvasSizeToScreenSizeY(float height)
        {
            // N.B. Assumed uniform scaling, will do for now.
            return (int)(height * ScreenScalerY());
        }

        /// <summary>
        /// Example: canvas 1080 wide, screen 2160 wide, so the scaler is 2; canvas x -100 becomes
        /// -200 + 1080 = 880 pixels from the left edge.
        /// </summary>
        private static int CanvasPositionToScreenPositionX(float positionX)
        {
            // N.B. Can't handle canvas rotation, don't care for now because we don't rotate the UI.
            return (int)(positionX * ScreenScalerX() + UnityEngine.Screen.width / 2);
        }

        private static int CanvasPositionToScreenPositionY(float positionY)
        {
            // N.B. Can't handle canvas rotation, don't care for now because we don't rotate the UI.
            return (int)(positionY * ScreenScalerY() + UnityEngine.Screen.height / 2);
        }

        private static float ScreenScalerX()
        {
            return UnityEngine.Screen.width / Core.Utils.MonoSingleton<ScreenManager>.Instance.GetCanvasResolution().x;
        }

        private static float ScreenScalerY()
        {
            return UnityEngine.Screen.height / Core.Utils.MonoSingleton<ScreenManager>.Instance.GetCanvasResolution().y;
        }
    }
}
