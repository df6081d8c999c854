/*
 * Lets a modifier component be switched off in the inspector: when it is disabled, CreateModule
 * hands back its source's module unchanged.
 */
using UnityEngine;
using LibNoise;

namespace LibNoiseUnity
{
    public abstract class LNModuleWithSource : LNModule
    {
        [SerializeField]
        protected LNModule sourceModule;

        protected abstract IModule CreateModuleNotDeactivated();
        
        /// <summary>
        /// An empty Start makes Unity show the enabled checkbox that CreateModule reads.
        /// </summary>
        private void Start()
        {
            
        }

        public override IModule CreateModule()
        {
            /* コンポーネントが無効ならsourceModuleを出力する、ということを、このクラスの子クラスで実行してくれます */
            if (!enabled)
            {
                return sourceModule.CreateModule();
            }
            return CreateModuleNotDeactivated();
        }
    }
}
