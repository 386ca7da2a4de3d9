/*
 * Watches typed characters and marks the letters of each configured code in order, firing that
 * code's EventBase once every letter is marked. A completed code clears progress for all codes.
 * Progress is also cleared after a pause of maxLetterDelay or when several characters arrive in
 * one frame.
 */
using UnityEngine;

public class Cheats : MonoBehaviour
{
    [System.Serializable]
    public struct cheat
    {
        public string cheatCode;
        public bool[] pressed;
        public EventBase fireThis;

        /// <summary>
        /// One flag per character of cheatCode, created in Awake; an empty code has no flags, so it
        /// counts as done.
        /// </summary>
        public bool done
        {
            get
            {
                for (int i = 0; i < pressed.Length; i++)
                {
                    if (!pressed[i])
                        return false;
                }
                return true;
            }
        }

    }

    float maxLetterDelay = 1f;
    float letterTimer = 0;

    public cheat[] cheatCodes;

    void Awake()
    {
        for (int i = 0; i < cheatCodes.Length; i++)
        {
            cheatCodes[i].pressed = new bool[cheatCodes[i].cheatCode.Length];
        }
    }

    /// <summary>
    /// Two passes: flag matches, then copy their positions in ascending order.
    /// </summary>
    bool StringContainsChar(string str, char c, out int[] indexes)
    {
        bool[] isMatch = new bool[str.Length];
        int num = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] == c)
            {
                num++;
                isMatch[i] = true;
            }
        }
        indexes = new int[num];
        int o = 0;
        for (int i = 0; i < isMatch.Length; i++)
        {
            if (isMatch[i])
            {
                indexes[o] = i;
                o++;
            }
        }


        return num > 0;
    }

    void ClearPressedCheats()
    {
        for (int i = 0; i < cheatCodes.Length; i++)
        {
            for (int j = 0; j < cheatCodes[i].pressed.Length; j++)
            {
                cheatCodes[i].pressed[j] = false;
            }
        }
    }

    void Update()
    {
        string input = Input.inputString;
        // Idle frames accumulate unscaled time toward the reset.
        if (input == "" && !Input.anyKeyDown)
        {
            letterTimer += Time.unscaledDeltaTime;
            if (letterTimer >= maxLetterDelay)
            {
                ClearPressedCheats();
                letterTimer = 0f;
            }
            return;
        }

        try
        {
            // Throws when a key was pressed without producing text; the catch then counts scaled
            // time instead.
            char firstChar = input[0];

        }
        catch (System.Exception)
        {
            letterTimer += Time.deltaTime;
            if (letterTimer >= maxLetterDelay)
            {
                ClearPressedCheats();
                letterTimer = 0f;
            }
            return;
        }

        // Several characters in one frame reset every code.
        if (input.Length > 1)
        {
            letterTimer = 0f;
            ClearPressedCheats();
            return;
        }


        letterTimer = 0f;
        for (int i = 0; i < cheatCodes.Length; i++)
        {
            int[] indexes = new int[0];
            if (StringContainsChar(cheatCodes[i].cheatCode, input[0], out indexes))
            {
                bool markedOne = false;
                // markedOne limits each keystroke to at most one flag per code.
                for (int j = 0; j < cheatCodes[i].pressed.Length && !markedOne; j++)
                {
                    //carries on through cheat string
                    for (int k = 0; k < indexes.Length && !markedOne; k++)
                    {
                        if (indexes[k] == 0 && !cheatCodes[i].pressed[0])
                        {
                            cheatCodes[i].pressed[0] = true;
                            markedOne = true;
                        }
                        else
                        {
                            // A position is marked only if all earlier ones are, so only the next
                            // expected letter counts. For "abca", the final "a" skips index 0,
                            // already marked, and takes index 3. A letter outside the code resets
                            // nothing; only the timeout does.
                            bool earlierPressed = true;
                            for (int l = 0; l < indexes[k]; l++)
                            {
                                if (!cheatCodes[i].pressed[l])
                                {
                                    earlierPressed = false;
                                }
                            }

                            if (earlierPressed && !cheatCodes[i].pressed[indexes[k]])
                            {
                                markedOne = true;
                                cheatCodes[i].pressed[indexes[k]] = true;
                            }
                        }
                    }
                }
            }

            // Checked after each code, so completing one clears the others' progress.
            if (cheatCodes[i].done)
            {
                ClearPressedCheats();
                cheatCodes[i].fireThis.FireEvent();
                
            }
        }
    }
}
