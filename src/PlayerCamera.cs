using PlinkoCore;
using UnityEngine;

public class PlayerCamera : PlinkoBaseBehaviour  
{
    private const float BASE_CANVAS_SIZE_X          = 1242f;
    private const float BASE_CANVAS_SIZE_Y          = 2208f;

    private const float BASE_ORTHOGRAPHIC_SIZE      = 10f;
    
    // this calculation needs to be adjusted to fit a scaling factor for ortho-graphic-size depending on display aspect
    // when the ortho-graphic-size needs changing I recalibrated this for new canvas resolution by plugging in device resolutions until it looks roughly right
    // this is a bit of a fudge but a proper change to how the scenes are designed would use too much time
    // this problem was caused by the canvas resolution taller aspect ratio increasing the aspect ratio of the screen
    // therefore, the game overlay did not fill the whole screen in taller phone devices
    private const float RATIO_DIFF_TO_ORTH_SIZE_FACTOR = 4.644f;
    
    public Camera m_camera;
    
    protected override void Awake()
    {
        base.Awake();
        
        m_camera    = GetComponent<Camera>();
        
        //this is used to scale the camera orthographic size depending on the device the player is using
        AdjustCameraOrthographicSizeForDeviceResolution();
    }

    /// <summary>
    /// Example: a 2436×1125 screen has ratio 2.165 against 1.778, so the size is 10 + 0.388×4.644 ≈
    /// 11.80; wider screens keep 10.
    /// </summary>
    void AdjustCameraOrthographicSizeForDeviceResolution()
    {
        //currentHeight/Width should be the same as the canvas - scalewithscreensize - matchwidthorheight (width) 
        float currentRatio 		= ((float)Screen.height / (float)Screen.width);
        float canvasRatio 		= BASE_CANVAS_SIZE_Y / BASE_CANVAS_SIZE_X;
        
        float orthographicSize    = BASE_ORTHOGRAPHIC_SIZE;
        if (currentRatio > canvasRatio)
        {
            float ratio_diff = currentRatio - canvasRatio;
            float orthoOffset = ratio_diff * RATIO_DIFF_TO_ORTH_SIZE_FACTOR;
            orthographicSize += orthoOffset;
        }
        
        m_camera.orthographicSize = orthographicSize; 
    }
}
