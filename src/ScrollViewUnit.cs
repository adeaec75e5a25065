/*
 * A base class for scroll list entries. Awake caches the RectTransform behind RectTr, so
 * subclasses that override Awake must call the base version. Init stores the controlling
 * behaviour, and UpdateUnit and Selected are empty hooks for subclasses.
 */
using UnityEngine;

public class ScrollViewUnit : MonoBehaviour
{
    protected MonoBehaviour unit_controller;
    protected int main_idx;
    private RectTransform rect_tr;
    public RectTransform RectTr { get { return rect_tr; } }

    protected virtual void Awake()
    {
        rect_tr = GetComponent<RectTransform>();
    }

    public void Init(MonoBehaviour _unit_controller)
    {
        unit_controller = _unit_controller;
    }

    public virtual void UpdateUnit(int main_idx)
    {

    }

    public virtual void Selected(bool selected)
    {

    }
};
