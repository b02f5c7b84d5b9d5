using System.ServiceModel;
using System.ServiceModel.Channels;
using Nordeno.PluginSystem.Agent.Contracts;

namespace Nordeno.PluginSystem.Agent
{
    /// <summary>
    /// Представляет клиента WCF-сервиса.
    /// </summary>
    public sealed class ServiceClient : DuplexClientBase<IService>
    {
        #region Конструкторы

        /// <summary>
        /// Создает экземпляр класса 
        /// <see cref="Nordeno.PluginSystem.Agent.ServiceClient"/>.
        /// </summary>
        /// <param name="instanceContext">Экземпляр контекста. 
        /// В логике сервиса определяет сессию.</param>
        /// <param name="binding">Привязка канала.</param>
        /// <param name="endpointAddress">Адрес WCF-сервиса.</param>
        public ServiceClient(
            InstanceContext instanceContext,
            Binding binding,
            EndpointAddress endpointAddress)
            : base(instanceContext, binding, endpointAddress) { }

        #endregion

        #region Публичные свойства

        /// <summary>
        /// Возвращает канал взаимодействия с сервисом.
        /// </summary>
        public new IService Channel
        {
            get
            {
                return base.Channel;
            }
        }

        #endregion
    }
}
