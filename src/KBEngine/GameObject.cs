namespace KBEngine
{
	// 实体在场景中的基类：Avatar 继承它，服务端的属性、方法调用由 Entity 提供
	public class GameObject : Entity
	{
	}
}
