/*
 * Declares concrete UnityEvent subclasses, one per argument type, so events carrying these values
 * can be declared and invoked without generic syntax.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityBoolEvent : UnityEvent<bool> { }
public class UnityStringEvent : UnityEvent<string> { }
public class UnityIntEvent : UnityEvent<int> { }
public class UnityIntArrayEvent : UnityEvent<int[]> { }
public class UnityVector2Event : UnityEvent<Vector2> { }
public class UnityFloatEvent : UnityEvent<float> { }
public class UnityAnswerPositionEvent : UnityEvent<AnswerPosition> { }
public class UnitySelectionModeOptionEvent : UnityEvent<SelectionModeOption> { }
