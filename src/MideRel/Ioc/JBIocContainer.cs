using System;
using System.Collections.Generic;

namespace MideRel.Ioc
{
    public class JBIocContainer : IIocContainer
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<TInterface, TConcrete>() where TConcrete : TInterface, new()
        {
            _factories[typeof(TInterface)] = () => new TConcrete();
            _instances.Remove(typeof(TInterface));
        }

        public TInterface Get<TInterface>()
        {
            object instance;
            if (!_instances.TryGetValue(typeof(TInterface), out instance))
            {
                Func<object> factory;
                if (!_factories.TryGetValue(typeof(TInterface), out factory))
                {
                    throw new InvalidOperationException("No registration for " + typeof(TInterface).Name);
                }

                instance = factory();
                _instances[typeof(TInterface)] = instance;
            }

            return (TInterface)instance;
        }
    }
}
