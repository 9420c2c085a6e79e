/*
 * Runs the parental gate keypad. Start subscribes to each key's events, and digits fill a
 * four-slot buffer through AddDigit. Every change rebuilds the displayed text, spaced by
 * tabCharacter, while LateUpdate blinks a caret every caretPeriod seconds. OK turns the entered
 * digits into a number and accepts it as a birth year when it lies 14 to 100 years before the
 * current year. On acceptance it closes the pad, switches to parent mode and shows the shop.
 * Otherwise the rejection animation plays.
 */
using UnityEngine;

public class ParentsLockKeypad : MonoBehaviour
{
	public ParentsLockKeypadKey[] keypadKeys;

	public ParentsLockKeypadKey backKey;
	public ParentsLockKeypadKey okKey;
	public ParentsLockKeypadKey closeKey;
	
	public TextMesh fieldText;

	/// <summary>
	/// Count of digits entered so far, from 0 to 4. It is also the index where the next digit goes.
	/// </summary>
	private int pointerPosition = 0;
	private float caretTimeStamp;
	
	private bool isCaretVisible = false;
	
	// We have 4 digits.
	private int[] digits = new int[4];
	
	private char caretCharacter  = '|';
	private string tabCharacter  = "   ";

	private float caretPeriod = 0.5f;
	
	private string digitsText = string.Empty;
	
	Animation anim;
	
	bool isLocked=false;

	void Start ()
	{
		anim = GetComponent<Animation>();
		foreach (var key in keypadKeys)
		{
			key.OnKeyTouched += HandleOnKeyTouched;
		}
		
		backKey.OnBackspacePressed += HandleOnBackspacePressed;
		okKey.OnOkPressed += HandleOnApprovePressed;
		closeKey.OnClosePressed += HandleOnClosePressed;
	}

    void ShowLock()
    {
    }
	
	public void Lock()
	{
		this.ToggleLock(true);
	}
	
	public void Unlock()
	{
		this.ToggleLock(false);
	}
	
	/// <summary>
	/// While locked, backspace and OK are ignored.
	/// </summary>
	private void ToggleLock(bool isLocked)
	{
		this.isLocked = isLocked;
	}
	
	private void HandleOnKeyTouched(int keyValue)
	{
		WriteInDigit(keyValue);
	}

	private void HandleOnBackspacePressed()
	{
		if (isLocked)
		{
			return;	
		}
		
		EraseLastDigit();
	}

	private void HandleOnApprovePressed()
	{
		if (isLocked)
		{
			return;	
		}
		
		if (AssertDateCorrect(GetDate()))
		{
			Debug.Log("currentc");
            HandleOnClosePressed();
            LocalDataController.Instance.SetParentMode(1);
			Singleton<GuiJojulja>.Instance.ShowShopUI();
        }
        else
        {
            Debug.Log("no");
            this.anim.Play("parentsNoanim");
        }
	}

    void HandleOnClosePressed()
    {
        this.gameObject.SetActive(false);
        Singleton<GuiJojulja>.Instance.shopButton.GetComponent<ShopButton>().buttonOn();
    }

	/// <summary>
	/// Toggles the caret at most every 0.5 seconds. Only the caret suffix changes, so the cached
	/// digitsText is reused.
	/// </summary>
	void LateUpdate()
	{
		if (Time.time - caretTimeStamp < caretPeriod)
		{
			return;
		}
		caretTimeStamp = Time.time;
		
		isCaretVisible = !isCaretVisible;

		UpdateFieldText();
	}
	
	private void UpdateFieldText()
	{
		string updatedFieldText = digitsText;
		if (isCaretVisible)
		{
			updatedFieldText += caretCharacter;
		}
		fieldText.text = updatedFieldText;
	}
	
	private void RefreshDigitsAndUpdateFieldText()
	{
		digitsText = ParseDigitsToString(digits, pointerPosition);
		
		UpdateFieldText();
	}
	
	public int GetDate()
	{
		return ParseDigitsToInt(digits, pointerPosition);
	}

	public void WriteInDigit(int digit)
	{
		AddDigit(digit);
		RefreshDigitsAndUpdateFieldText();
	}
	
	public void EraseLastDigit()
	{
		RemoveLastDigit();
		RefreshDigitsAndUpdateFieldText();
	}
	
	public void ResetDateField()
	{
		RemoveAllDigits();
		RefreshDigitsAndUpdateFieldText();
	}

	private bool AssertDateCorrect(int date)
	{
		// For example, a value 14 below the current year passes and one 13 below fails. A partial
		// entry such as 42 gives a huge difference and also fails.
		var difference = System.DateTime.Now.Year - date;
		return difference >= 14 && difference <= 100;
	}

	private void AddDigit(int digit)
	{
		
		digit = Mathf.Clamp(digit,0,9);
		int length = digits.Length;
		
		// Once all four slots are full, each further key replaces the last digit instead of being
		// dropped.
		if (pointerPosition == length)
		{
			digits[length-1] = digit;
		}
		else if (pointerPosition < length)
		{
			digits[pointerPosition] = digit;
			pointerPosition++;
		}
	}

	private void RemoveLastDigit()
	{
		if (pointerPosition <= 0)
		{
			return;
		}

		// Steps back first, then zeroes that slot, so the digit count and the buffer stay in step.
		digits[--pointerPosition] = 0;
	}

	private void RemoveAllDigits()
	{
		for (int i = 0; i < digits.Length; i++)
		{
			digits[i] = 0;
		}
		
		pointerPosition = 0;
	}

	private string ParseDigitsToString(int[] digits, int pointerPosition)
	{
		string parsedDigits = string.Empty;
		
		for (int i = 0; i < pointerPosition; i++)
		{
			parsedDigits += ((i!=0) ? tabCharacter : string.Empty) + digits[i];
		}
		
		return parsedDigits;
	}
	
	private int ParseDigitsToInt(int[] digits, int pointerPosition)
	{
		int outValue = 0;
		
		// Reads only the first pointerPosition digits, most significant first. Digits 4 and 2 with
		// pointerPosition 2 give 4*10 + 2*1 = 42. No digits give 0.
		for (int loPower = pointerPosition - 1, i = 0; i <= loPower; i++)
		{
			int hiPower = (int) Mathf.Pow(10, loPower - i);
			outValue += hiPower * digits[i];
		}
		
		return outValue;
	}
}
