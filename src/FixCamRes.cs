/*
 * Fits cameras to a 5:3 picture centred on the screen. If the screen is wider than 5:3,
 * UpdateResolution narrows every camera's rect to a centre band and spawns two m_objBackScissor
 * cameras over the side bars; if it is taller, it does the same vertically.
 * UpdateGameCamResolution applies only the same squeeze to the GameCamera's camera, with no bars.
 */
using UnityEngine;

public class FixCamRes : Singleton <FixCamRes> {

	public static FixCamRes self = null;
    
    public GameObject m_objBackScissor;
	private void Awake () {
    }

	public  void UpdateResolution()
	{
		Debug.Log("updateResolution");
        Camera[] cams = Camera.allCameras;
        // At exactly 5:3 neither branch runs and nothing changes.
        if (Screen.width / 5f > Screen.height / 3f)
        {
            // addx is each side bar's share of the width. At 1920×1080, 384 against 360 gives (24
            // × 0.5) / 384 = 0.03125, so cameras fit inside 0.03125–0.96875.
            float addx = ((Screen.width / 5f) - (Screen.height / 3f)) * 0.5f;
            addx = addx / (Screen.width / 5f);
            foreach (Camera c in cams)
            {

                // Maps the camera's existing rect into the band, so each further call squeezes it
                // again.
                c.rect = new Rect(Screen.width * addx / Screen.width + c.rect.x * (1 - 2f * addx), c.rect.y, c.rect.width * (1 - 2f * addx), c.rect.height);
            }
            GameObject backScissor1 = GameObject.Instantiate(m_objBackScissor);
            backScissor1.GetComponent<Camera>().rect = new Rect(0, 0, Screen.width * addx / Screen.width, 1);

            GameObject backScissor2 = GameObject.Instantiate(m_objBackScissor);
            backScissor2.GetComponent<Camera>().rect = new Rect((Screen.width - Screen.width * addx) / Screen.width, 0, Screen.width * addx / Screen.width, 1);


        }
        else if (Screen.width / 5f < Screen.height / 3f)
        {
            // At 1024×768, 204.8 against 256 gives (51.2 × 0.5) / 256 = 0.1, so bars cover the
            // bottom and top 10% each.
            float addy = ((Screen.height / 3f) - (Screen.width / 5f)) * 0.5f;
            addy = addy / (Screen.height / 3f);
            foreach (Camera c in cams)
            {
                c.rect = new Rect(c.rect.x, Screen.height * addy / Screen.height + c.rect.y * (1 - 2f * addy), c.rect.width, c.rect.height * (1 - 2f * addy));
            }


            GameObject backScissor1 = GameObject.Instantiate(m_objBackScissor);
            backScissor1.GetComponent<Camera>().rect = new Rect(0, 0, 1, Screen.height * addy / Screen.height);

            GameObject backScissor2 = GameObject.Instantiate(m_objBackScissor);
            backScissor2.GetComponent<Camera>().rect = new Rect(0, (Screen.height - Screen.height * addy) / Screen.height, 1, Screen.height * addy / Screen.height);

        }
    }
    public void UpdateGameCamResolution()
    {
        Debug.Log("updateResolution");
        Camera[] cams = Camera.allCameras;
        if (Screen.width / 5f > Screen.height / 3f)
        {
            float addx = ((Screen.width / 5f) - (Screen.height / 3f)) * 0.5f;
            addx = addx / (Screen.width / 5f);
            {
                Camera c = Singleton<GameCamera>.Instance.getCam();

                c.rect = new Rect(Screen.width * addx / Screen.width + c.rect.x * (1 - 2f * addx), c.rect.y, c.rect.width * (1 - 2f * addx), c.rect.height);
            }


        }
        else if (Screen.width / 5f < Screen.height / 3f)
        {
            float addy = ((Screen.height / 3f) - (Screen.width / 5f)) * 0.5f;
            addy = addy / (Screen.height / 3f);
            {
                Camera c = Singleton<GameCamera>.Instance.getCam();
                c.rect = new Rect(c.rect.x, Screen.height * addy / Screen.height + c.rect.y * (1 - 2f * addy), c.rect.width, c.rect.height * (1 - 2f * addy));
            }

        }
    }
}
