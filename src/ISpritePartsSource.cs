/*
 * Where the parts of a partial sprite come from: each part by key, and the canvas they are laid on.
 */
using System.Collections.Generic;

public interface ISpritePartsSource
{
    SpritePartBase GetPart(string key);
    IEnumerable<string> Keys();
    int GetCanvasWidth();
    int GetCanvasHeight();
}
