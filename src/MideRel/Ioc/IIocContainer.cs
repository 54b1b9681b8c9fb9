namespace MideRel.Ioc
{
    public interface IIocContainer
    {
        void Register<TInterface, TConcrete>() where TConcrete : TInterface, new();

        TInterface Get<TInterface>();
    }
}
