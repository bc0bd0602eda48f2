using UnityEngine.Events;

public class UnityBoolEvent : UnityEvent<bool> { }
public class UnityStringEvent : UnityEvent<string> { }
public class UnityIntEvent : UnityEvent<int> { }
public class UnityIntArrayEvent : UnityEvent<int[]> { }
