/// <summary>
/// Calls a DynamicMethod through a delegate: one built at construction, or a new one bound to each
/// call's target.
/// </summary>
internal sealed class DynamicInvoker
{
private System.Reflection.Emit.DynamicMethod method;
private System.Type delegateType;
private System.Delegate cachedDelegate;
public DynamicInvoker(System.Reflection.Emit.DynamicMethod method, System.Type delegateType, bool bindToTarget)
{
this.method = method;
this.delegateType = delegateType;
// Unbound methods get one delegate here; bound ones leave it null so Invoke binds per call.
if (!bindToTarget)
cachedDelegate = method.CreateDelegate(delegateType);
}
public object Invoke(object target, object[] args)
{
if (cachedDelegate != null)
{
return cachedDelegate.DynamicInvoke(args);
}
System.Delegate boundDelegate = method.CreateDelegate(delegateType, target);
return boundDelegate.DynamicInvoke(args);
}
/// <summary>
/// Maps the ten listed inputs to distinct 0–9, e.g. 78 gives 3; others give -1.
/// </summary>
internal static int Permute(int value)
{
int code = value;
switch (code)
{
case 78:
return 3;
case 82:
return 0;
case 80:
return 2;
case 85:
return 5;
case 79:
return 4;
case 76:
return 1;
case 81:
return 8;
case 84:
return 7;
case 83:
return 6;
case 87:
return 9;
default:
return -1;
}
}
}
