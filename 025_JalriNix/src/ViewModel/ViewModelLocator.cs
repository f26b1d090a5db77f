/*
 * Registers the application's view models in the MVVM Light SimpleIoc container and exposes each
 * one as a property for XAML bindings. The constructor points the CommonServiceLocator at
 * SimpleIoc.Default and registers every type. Each getter then resolves its type from
 * ServiceLocator.Current, so a locator must be constructed before any getter is read. SimpleIoc
 * hands back the same instance for repeated requests without a key, so every binding to one
 * property shares one view model and its state.
 */
using GalaSoft.MvvmLight.Ioc;
using JalriNix.BrameDex.ViewModel;
using JalriNix.ViewModel;
using CommonServiceLocator;

namespace JalriNix.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // The provider is set before registration so that the getters below can resolve
            // through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
           
            // Each type is registered without a factory, so SimpleIoc builds it with its
            // constructor on first request. For example, UploadPictureControlVM's constructor then
            // subscribes to the upload result message.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SpecialSelectDoctorVM>();
            SimpleIoc.Default.Register<ConsultDoctorVM>();
            SimpleIoc.Default.Register<RecipeCheckPageVM>();
            SimpleIoc.Default.Register<ConsultPageVM>();
            SimpleIoc.Default.Register<UploadPictureControlVM>();
            SimpleIoc.Default.Register<RecommendDrugVM>();
            SimpleIoc.Default.Register<ConsultHistoryVM>();
            SimpleIoc.Default.Register<FamousDoctorVM>();
            SimpleIoc.Default.Register<ReserveConsultVM>();
            SimpleIoc.Default.Register<ReserveConsultPayVM>();
            SimpleIoc.Default.Register<TibetanDoctorVM>();
       
            SimpleIoc.Default.Register<BrameDexReserveConsultVM>();
            // These are separate types from ReserveConsultVM and ReserveConsultPayVM, so each gets
            // its own instance.
            SimpleIoc.Default.Register<BrameDexReserveConsultPayVM>();
            SimpleIoc.Default.Register<BrameDexPhoneValidateVM>();
         
            SimpleIoc.Default.Register<QueuePromptVM>();
            SimpleIoc.Default.Register<BrameDexOrderVM>();
            SimpleIoc.Default.Register<PrescriptionOrderVM>();

            SimpleIoc.Default.Register<RegistrationHistoryVM>();
            //登记复诊
            SimpleIoc.Default.Register<MedicalRecordUploadVM>();
            //药品购买
            SimpleIoc.Default.Register<BuyDrugControlVM>();
            SimpleIoc.Default.Register<ConsultDetailViewModel>();
        }

     

        /// <summary>
        /// The container is queried on every read, but it returns the same cached instance, so
        /// Main's state persists across views.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
     
        public SpecialSelectDoctorVM SpecialSelectDoctor
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SpecialSelectDoctorVM>();
            }
        }
        public ConsultDoctorVM ConsultDoctor
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConsultDoctorVM>();
            }
        }
        public RecipeCheckPageVM RecipeCheck
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RecipeCheckPageVM>();
            }
        }
        public ConsultPageVM Consult
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConsultPageVM>();
            }
        }

        /// <summary>
        /// Every view bound to Upload shares the single UploadPictureControlVM, including its
        /// Pictures, Index and message subscription.
        /// </summary>
        public UploadPictureControlVM Upload
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UploadPictureControlVM>();
            }
        }

        public RecommendDrugVM RecommendDrug
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RecommendDrugVM>();
            }
        }

        public ConsultHistoryVM ConsultHistory
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConsultHistoryVM>();
            }
        }

        public FamousDoctorVM FamousDoctor
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FamousDoctorVM>();
            }
        }

        public ReserveConsultVM ReserveConsult
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ReserveConsultVM>();
            }
        }

        public ReserveConsultPayVM ReserveConsultPay
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ReserveConsultPayVM>();
            }
        }

        /// <summary>
        /// The <see cref="TibetanDoctor" /> property.
        /// </summary>
        public TibetanDoctorVM TibetanDoctor
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TibetanDoctorVM>();
            }
        }

        public BrameDexReserveConsultVM BrameDexReserveConsult
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BrameDexReserveConsultVM>();
            }
        }

        public BrameDexReserveConsultPayVM BrameDexReserveConsultPay
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BrameDexReserveConsultPayVM>();
            }
        }
        public BrameDexPhoneValidateVM BrameDexPhoneValidate
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BrameDexPhoneValidateVM>();
            }
        }
        public QueuePromptVM QueuePrompt
        {
            get
            {
                return ServiceLocator.Current.GetInstance<QueuePromptVM>();
            }
        }
        public BrameDexOrderVM BrameDexOrder
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BrameDexOrderVM>();
            }
        }
        /// <summary>
        /// The property name differs from the type: BrameDexPrescriptionOrder returns
        /// PrescriptionOrderVM.
        /// </summary>
        public PrescriptionOrderVM BrameDexPrescriptionOrder
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PrescriptionOrderVM>();
            }
        }

        /// <summary>
        /// Bindings must use this exact name, resistrationHistoryVM, including its lower-case first
        /// letter.
        /// </summary>
        public RegistrationHistoryVM resistrationHistoryVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RegistrationHistoryVM>();
            }
        }
        /// <summary>
        /// 登记复诊
        /// </summary>
        public MedicalRecordUploadVM medicalRecordUpVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MedicalRecordUploadVM>();
            }
        }

        /// <summary>
        /// 药品购买
        /// </summary>
        public BuyDrugControlVM BuyDrugVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<BuyDrugControlVM>();
            }
        }
        public ConsultDetailViewModel ConsultDetailVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConsultDetailViewModel>();
            }
        }

        /// <summary>
        /// Cleanup is empty, so registered view models are neither unregistered nor cleaned up.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
