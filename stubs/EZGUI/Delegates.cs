// Stand-in for EZ GUI's delegate types: the input delegate a control calls with each pointer
// event, and the value-changed delegate it calls when it fires.

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZValueChangedDelegate(IUIObject obj);
