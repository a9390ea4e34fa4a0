/*
 * Keeps a background transform aligned with a TextMesh by shifting it left as the text grows.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets._Project.Code.Scripts.GamePlaySound;
using Assets._Project.Code.Scripts.Utils;

public class CounterUI : MonoBehaviour
{
    public TextMesh txt;

    public Transform bg;

    Vector3 _bgOriginalPos;
    Vector3 _bgPos;

    float _xPerCharacter = 0.1f;
    bool _init;

    void Awake()
    {
    }

    void Start()
    {
        _bgOriginalPos = bg.position;
        _init = true;
    }

    public void OnUpdateText()
    {
        if (!_init)
        {
            return;
        }

        _bgPos = bg.position;
        // Offset is 0.1 per character beyond the first, measured from the Start position, so a
        // 3-character text moves it 0.2 left. Calls before Start are ignored.
        _bgPos.x = _bgOriginalPos.x - (_xPerCharacter * (txt.text.Length - 1));
        bg.position = _bgPos;
    }
}
