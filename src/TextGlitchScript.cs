/*
 * Animates a TextMeshPro text as a looping glitch. A coroutine started in Start repeatedly shakes
 * the four vertices of each visible glyph and recolours it from a palette. After a run of shakes
 * it swaps every character of the text for a look-alike, or back to its plain letter. The script
 * keeps its own copy of the string, writes each swap back to the component, and rebuilds the mesh,
 * so later shakes start from the new letters' rest positions. Both effects read the component's
 * textInfo, so they need the TMP_Text fetched in Awake.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class TextGlitchScript : MonoBehaviour
{
    /// <summary>
    /// Fetched from the same GameObject in Awake; when none is found, Start logs an error and the
    /// coroutine is never started.
    /// </summary>
    private TMP_Text textComponent;
    /// <summary>
    /// Seconds waited after each shake and after each character swap; with the 0.05 default, the
    /// ten shakes of one cycle take about half a second before the letters change.
    /// </summary>
    public float glitchInterval = 0.05f; // Time between each glitch update
    /// <summary>
    /// Largest offset, in mesh units, added separately to the x and y of each glyph corner, so
    /// corners move apart and glyphs skew rather than only shift.
    /// </summary>
    public float jitterAmount = 5f; // How much the letters will jitter
    /// <summary>
    /// Palette drawn from uniformly for each visible glyph on every shake; an unset or empty array
    /// is replaced in Start.
    /// </summary>
    public Color[] glitchColors; // Array of colors to use for glitch effect

    /// <summary>
    /// Working copy of the text that each character swap is applied to and then pushed back to the
    /// component, so swaps build on one another from cycle to cycle.
    /// </summary>
    private string originalText;
    /// <summary>
    /// Loop condition of the glitch coroutine; nothing in this class sets it to false.
    /// </summary>
    private bool isGlitching = true;

    void Awake()
    {
        textComponent = GetComponent<TMP_Text>();
    }

    void Start()
    {
        // The fallback keeps the palette index in ApplyGlitchEffect valid; black is listed twice,
        // so it is picked two times in five.
        if (glitchColors == null || glitchColors.Length == 0) glitchColors = new Color[] {
            Color.red,
            Color.black,
            Color.white,
            Color.gray,
            Color.black
        };

        if (textComponent == null)
        {
            Debug.LogError("Please assign a TMP_Text component to the script.");
        }
        else
        {
            // The string is captured once here, and every later swap works on this copy.
            originalText = textComponent.text;
            // Start the coroutine for glitch effect
            StartCoroutine(GlitchEffectCoroutine());
        }
    }

    private IEnumerator GlitchEffectCoroutine()
    {
        // Each pass runs ten shakes spaced by glitchInterval, one swap of every character, then a
        // wait for the end of the frame and one more interval.
        while (isGlitching)
        {
            // Apply glitch effects multiple times in quick succession
            for (int i = 0; i < 10; i++)  // Adjust the number of iterations as needed
            {
                // Each call rebuilds the mesh first, so offsets do not add up across the ten
                // calls; every shake starts from the rest positions.
                ApplyGlitchEffect();
                yield return new WaitForSeconds(glitchInterval);
            }

            ReplaceChars(); // Flicker between characters

            // Waiting for the end of the frame lets the swapped text render once before the next
            // interval starts.
            yield return new WaitForEndOfFrame(); // Ensure the necessary update
            yield return new WaitForSeconds(glitchInterval); // Adjust the interval as necessary
        }
    }

    private void ReplaceChars()
    {
        TMP_TextInfo textInfo = textComponent.textInfo;
        // Every replacement returns exactly one char, so the string keeps its length and index
        // stays inside originalText.
        for (int i = 0; i < textInfo.characterCount; i++)
        {
            int index = textInfo.characterInfo[i].index; // where character i stands in the text, past any tags
            // originalText matches the component's text because each swap is written back, so
            // index from textInfo points at the same char in this copy.
            char oldChar = originalText[index];
            
            char newChar = ReplaceWithSimilarChar(oldChar);

            // Update the original text
            originalText = ReplaceCharInString(originalText, index, newChar);
            // The text is reassigned and the mesh rebuilt once per character, so textInfo is
            // regenerated from the partly updated string before the next character is read.
            textComponent.text = originalText;
            textComponent.ForceMeshUpdate();
        }
    }

    // Applies a glitch effect to the text
    private void ApplyGlitchEffect()
    {
        // Get the text mesh info
        TMP_TextInfo textInfo = textComponent.textInfo;

        // Force mesh update to recalculate the mesh info
        textComponent.ForceMeshUpdate();

        // Get the mesh info
        Vector3[] vertices = textInfo.meshInfo[0].vertices;
        // Both arrays are read after ForceMeshUpdate, which may hand out new buffers; they belong
        // to sub-mesh 0, the main font, and are assigned back to the component's mesh below.
        Color32[] colors = textInfo.meshInfo[0].colors32;

        // Iterate through the characters and apply jitter and random colors
        for (int i = 0; i < textInfo.characterCount; i++)
        {
            // Get the character info
            TMP_CharacterInfo charInfo = textInfo.characterInfo[i];

            // Skip if the character isn't visible
            if (!charInfo.isVisible) continue;

            // Calculate the new vertex positions for jittering
            for (int j = 0; j < 4; j++)  // Each character has 4 vertices
            {
                // Example: with jitterAmount 5, each corner moves by its own random amount between
                // -5 and 5 on x and on y; vertexIndex is the glyph's first corner within the mesh
                // of its materialReferenceIndex.
                textInfo.meshInfo[charInfo.materialReferenceIndex].vertices[charInfo.vertexIndex + j] += new Vector3(Random.Range(-jitterAmount, jitterAmount), Random.Range(-jitterAmount, jitterAmount), 0);
            }

            // Apply random color to the character
            Color randomColor = glitchColors[Random.Range(0, glitchColors.Length)];
            // Random.Range with ints excludes the upper bound, so the index runs from 0 to Length
            // minus 1; all four corners get the same colour, converted to Color32 on assignment,
            // so the glyph is flat-coloured.
            for (int j = 0; j < 4; j++)  // Each character has 4 vertices
            {
                textInfo.meshInfo[charInfo.materialReferenceIndex].colors32[charInfo.vertexIndex + j] = randomColor;
            }
        }

        // Apply the changes to the mesh
        textComponent.mesh.vertices = vertices;
        textComponent.mesh.colors32 = colors;
        // Uploading to the canvas renderer makes the edited main mesh appear; the loop below does
        // the same for each further material.
        textComponent.canvasRenderer.SetMesh(textComponent.mesh);
        // and to the sub-meshes of fallback fonts, which a character's vertexIndex counts within
        for (int m = 1; m < textInfo.materialCount; m++)
        {
            // Sub-mesh m's edited buffers are written into its own mesh and pushed with
            // UpdateGeometry; the loop does nothing when only one material is in use.
            textInfo.meshInfo[m].mesh.vertices = textInfo.meshInfo[m].vertices;
            textInfo.meshInfo[m].mesh.colors32 = textInfo.meshInfo[m].colors32;
            textComponent.UpdateGeometry(textInfo.meshInfo[m].mesh, m);
        }
    }

    /// <summary>
    /// Returns the next state of one character in two steps. First comes a case flip, then a lookup
    /// that maps a plain letter to one of two look-alikes with equal odds, or a look-alike back to
    /// a plain letter. Example: 'a' becomes 'A' 70% of the time, then 99% of the time 'A' becomes
    /// '4' or '@'. On the next swap '4' is not upper case, ToUpper leaves it as '4', and it maps
    /// back to 'A'.
    /// </summary>
    private char ReplaceWithSimilarChar(char c)
    {
        // Use a mapping for similar characters
        if (char.IsUpper(c))
        {
            // Random.value lies in [0,1], so being above 0.6 holds about 40% of the time.
            if (Random.value > 0.6f)// 40% chance to replace upper with lower
            {
                c = char.ToLower(c);
            }
        }
        else
        {// lower
            // Anything that is not upper case lands here, including digits and symbols; ToUpper
            // leaves those unchanged, so only lowercase letters really flip.
            if (Random.value > 0.3f)// 70% chance to replace lower with upper
            {
                c = char.ToUpper(c);
            }
        }
        // replace letter
        if (Random.value > 0.01f)// 99% chance to replace letter
        {

            // Letters with no case here, such as f, h, j, k and q, and spaces, fall out of the
            // switch and are returned with only the case flip applied.
            switch (c)
            {
                // Latin
                case 'A': return Random.value > 0.5f ? '4' : '@';
                case 'a': return Random.value > 0.5f ? '@' : '∆';
                case 'O': return Random.value > 0.5f ? '0' : 'Ø';
                case 'o': return Random.value > 0.5f ? 'Ø' : '¤';
                case 'E': return Random.value > 0.5f ? '3' : '€';
                case 'e': return Random.value > 0.5f ? '€' : '£';
                case 'I': return Random.value > 0.5f ? '1' : '!';
                case 'i': return Random.value > 0.5f ? '!' : '|';
                case 'S': return Random.value > 0.5f ? '5' : '$';
                case 's': return Random.value > 0.5f ? '$' : '§';
                case 'G': return Random.value > 0.5f ? '6' : '&';
                case 'g': return Random.value > 0.5f ? '&' : '9';
                case 'B': return Random.value > 0.5f ? '8' : 'ß';
                case 'b': return Random.value > 0.5f ? 'ß' : '♭';
                case 'T': return Random.value > 0.5f ? '7' : '+';
                case 't': return Random.value > 0.5f ? '+' : '†';
                case 'C': return Random.value > 0.5f ? '<' : '©';
                case 'c': return Random.value > 0.5f ? '©' : '¢';

                // Symbols
                case 'D':
                    return Random.value > 0.5f ? 'Ð' : '∂';
                case 'd':
                    return Random.value > 0.5f ? 'đ' : 'ƌ';
                case 'P':
                    return Random.value > 0.5f ? '¶' : '℗';
                case 'p':
                    return Random.value > 0.5f ? 'ρ' : 'þ';
                case 'R':
                    return Random.value > 0.5f ? 'Я' : '®';
                case 'r':
                    return Random.value > 0.5f ? 'я' : 'ɾ';
                case 'L':
                    // L, U and V have a single look-alike, so whenever this branch is taken they
                    // always change.
                    return 'Ł';
                case 'l':
                    return Random.value > 0.5f ? 'ł' : '|';
                case 'M':
                    return Random.value > 0.5f ? 'ϻ' : '♏';
                case 'm':
                    return Random.value > 0.5f ? '๓' : 'м';
                case 'N':
                    return Random.value > 0.5f ? 'Ñ' : 'И';
                case 'n':
                    return Random.value > 0.5f ? 'ñ' : 'и';
                case 'U':
                    return 'Ǔ';
                case 'u':
                    return Random.value > 0.5f ? 'υ' : 'ʊ';
                case 'V':
                    return 'Ѵ';
                case 'v':
                    return Random.value > 0.5f ? 'ⱴ' : '√';
                case 'W':
                    return Random.value > 0.5f ? '₩' : 'Ш';
                case 'w':
                    return Random.value > 0.5f ? 'ѡ' : 'ω';
                case 'X':
                    return Random.value > 0.5f ? 'Ж' : '✖';
                case 'x':
                    return Random.value > 0.5f ? 'ж' : '×';
                case 'Y':
                    return Random.value > 0.5f ? '¥' : 'Ұ';
                case 'y':
                    return Random.value > 0.5f ? 'ү' : 'ϓ';
                case 'Z':
                    return Random.value > 0.5f ? 'Ƶ' : 'ℤ';
                case 'z':
                    return Random.value > 0.5f ? 'ƶ' : 'ʐ';

                // If the character has already been changed to a bizarre character, change it back

                case 'Ð': return 'D';
                case '∂': return 'D';
                case 'đ': return 'd';
                case 'ƌ': return 'd';
                case '¶': return 'P';
                case '℗': return 'P';
                case 'ρ': return 'p';
                case 'þ': return 'p';
                case 'Я': return 'R';
                case '®': return 'R';
                case 'я': return 'r';
                case 'ɾ': return 'r';
                case 'Ł': return 'L';
                case 'Ↄ': return 'L';
                case 'ł': return 'l';
                case '|': return 'l';
                case 'ϻ': return 'M';
                case '♏': return 'M';
                case '๓': return 'm';
                case 'м': return 'm';
                case 'Ñ': return 'N';
                case 'И': return 'N';
                case 'ñ': return 'n';
                case 'и': return 'n';
                case '∪': return 'U';
                case 'Ǔ': return 'U';
                case 'υ': return 'u';
                case 'ʊ': return 'u';
                case 'Ѵ': return 'V';
                case '∨': return 'V';
                case 'ⱴ': return 'v';
                case '√': return 'v';
                case '₩': return 'W';
                case 'Ш': return 'W';
                case 'ѡ': return 'w';
                case 'ω': return 'w';
                case 'Ж': return 'X';
                case '✖': return 'X';
                case 'ж': return 'x';
                case '×': return 'x';
                case '¥': return 'Y';
                case 'Ұ': return 'Y';
                case 'ү': return 'y';
                case 'ϓ': return 'y';
                case 'Ƶ': return 'Z';
                case 'ℤ': return 'Z';
                case 'ƶ': return 'z';
                case 'ʐ': return 'z';

                // Repeats
                case '4': return 'A';
                case '@': return 'a';
                case '0': return 'O';
                case 'Ø': return 'o';
                case '3': return 'E';
                case '€': return 'e';
                case '1': return 'I';
                case '!': return 'i';
                case '5': return 'S';
                case '$': return 's';
                case '6': return 'G';
                case '&': return 'g';
                case '8': return 'B';
                case 'ß': return 'b';
                case '7': return 'T';
                case '+': return 'T';
                case '<': return 'C';
                case '©': return 'c';
                case '∆': return 'a';
                case '¤': return 'o';
                case '£': return 'e';
                case '§': return 's';
                case '9': return 'g';
                case '♭': return 'b';
                case '†': return 't';
                case '¢': return 'c';

            }
        }
        else
        {
            // In the remaining 1% no new look-alike is chosen: symbols still map back to letters,
            // while plain letters keep only their case flip.
            switch (c) // try again for potential changes
            {
                // Symbols
                case 'Ð':
                    return 'D';
                case '∂':
                    return 'D';
                case 'đ':
                    return 'd';
                case 'ƌ':
                    return 'd';
                case '¶':
                    return 'P';
                case '℗':
                    return 'P';
                case 'ρ':
                    return 'p';
                case 'þ':
                    return 'p';
                case 'Я':
                    return 'R';
                case '®':
                    return 'R';
                case 'я':
                    return 'r';
                case 'ɾ':
                    return 'r';
                case 'Ł':
                    return 'L';
                case 'Ↄ':
                    return 'L';
                case 'ł':
                    return 'l';
                case '|':
                    return 'l';
                case 'ϻ':
                    return 'M';
                case '♏':
                    return 'M';
                case '๓':
                    return 'm';
                case 'м':
                    return 'm';
                case 'Ñ':
                    return 'N';
                case 'И':
                    return 'N';
                case 'ñ':
                    return 'n';
                case 'и':
                    return 'n';
                case '∪':
                    return 'U';
                case 'Ǔ':
                    return 'U';
                case 'υ':
                    return 'u';
                case 'ʊ':
                    return 'u';
                case 'Ѵ':
                    return 'V';
                case '∨':
                    return 'V';
                case 'ⱴ':
                    return 'v';
                case '√':
                    return 'v';
                case '₩':
                    return 'W';
                case 'Ш':
                    return 'W';
                case 'ѡ':
                    return 'w';
                case 'ω':
                    return 'w';
                case 'Ж':
                    return 'X';
                case '✖':
                    return 'X';
                case 'ж':
                    return 'x';
                case '×':
                    return 'x';
                case '¥':
                    return 'Y';
                case 'Ұ':
                    return 'Y';
                case 'ү':
                    return 'y';
                case 'ϓ':
                    return 'y';
                case 'Ƶ':
                    return 'Z';
                case 'ℤ':
                    return 'Z';
                case 'ƶ':
                    return 'z';
                case 'ʐ':
                    return 'z';

                // Repeats
                case '4': return 'A';
                case '@': return 'a';
                case '0': return 'O';
                case 'Ø': return 'o';
                case '3': return 'E';
                case '€': return 'e';
                case '1': return 'I';
                case '!': return 'i';
                case '5': return 'S';
                case '$': return 's';
                case '6': return 'G';
                case '&': return 'g';
                case '8': return 'B';
                case 'ß': return 'b';
                case '7': return 'T';
                case '+': return 'T';
                case '<': return 'C';
                case '©': return 'c';
                case '∆': return 'a';
                case '¤': return 'o';
                case '£': return 'e';
                case '§': return 's';
                case '9': return 'g';
                case '♭': return 'b';
                case '†': return 't';
                case '¢': return 'c';

            }

        }
        // Reached for any character with no case in the switch that was taken, and for plain
        // letters in the 1% branch.
        return c;
    }
    /// <summary>
    /// Copies the string to an array to replace one char, since strings cannot be changed in place;
    /// index must lie within str or the array write throws.
    /// </summary>
    private string ReplaceCharInString(string str, int index, char newChar)
    {
        char[] chars = str.ToCharArray();
        chars[index] = newChar;
        return new string(chars);
    }
}
