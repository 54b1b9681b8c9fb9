/*
 * Unity view that creates, starts and launches the tournament debug context in Awake and disposes
 * the context's tournaments service when destroyed.
 */
using PirateKings.Framework.Services;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.injector.api;
using UnityEngine.UI;

namespace PirateKings.Framework
{
    public class TournamentDebugContextView : ContextView
    {
        private TournamentDebugContext _context;

        public TournamentDebugContextView()
        {
        }

        private void Awake()
        {
            _context = new TournamentDebugContext(this);
            context = _context;

            // The listener is added before Start and Launch so the Launched event dispatched by
            // Launch is received.
            _context.EventDispatcher.AddListener(BaseMvcsContext.ContextEvents.Launched, OnContextLaunched);

            _context.Start();
            _context.Launch();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The debug context adds no disposables, so the singleton service is disposed here by
            // hand.
            var service = _context.InjectionBinder.GetInstance<ITournamentsService>();
            service.Dispose();
        }

        private void OnContextLaunched()
        {
            var service = _context.InjectionBinder.GetInstance<ITournamentsService>();
        }
    }
}
