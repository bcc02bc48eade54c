namespace Tools.ServiceReference1 {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Service1Client : System.ServiceModel.ClientBase<Tools.ServiceReference1.IService1>, Tools.ServiceReference1.IService1 {
        
        public Service1Client() {
        }
        
        public Service1Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Service1Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Service1Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Service1Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public int sum(int value1, int value2) {
            return base.Channel.sum(value1, value2);
        }
        
        public System.Threading.Tasks.Task<int> sumAsync(int value1, int value2) {
            return base.Channel.sumAsync(value1, value2);
        }
        
        public string concatenate(string str1, string str2) {
            return base.Channel.concatenate(str1, str2);
        }
        
        public System.Threading.Tasks.Task<string> concatenateAsync(string str1, string str2) {
            return base.Channel.concatenateAsync(str1, str2);
        }
        
        public string[] checkForSerial(string serial, string token) {
            return base.Channel.checkForSerial(serial, token);
        }
        
        public System.Threading.Tasks.Task<string[]> checkForSerialAsync(string serial, string token) {
            return base.Channel.checkForSerialAsync(serial, token);
        }
        
        public string updateOrInsertClientDetails(bool isInsert, string serial, string Name, string Address, string programname, bool IsTrial, System.DateTime TrialLastDate, string AdminRemarks, string email) {
            return base.Channel.updateOrInsertClientDetails(isInsert, serial, Name, Address, programname, IsTrial, TrialLastDate, AdminRemarks, email);
        }
        
        public System.Threading.Tasks.Task<string> updateOrInsertClientDetailsAsync(bool isInsert, string serial, string Name, string Address, string programname, bool IsTrial, System.DateTime TrialLastDate, string AdminRemarks, string email) {
            return base.Channel.updateOrInsertClientDetailsAsync(isInsert, serial, Name, Address, programname, IsTrial, TrialLastDate, AdminRemarks, email);
        }
        
        public System.Data.DataTable getDataTable(string selectCommand, string tablename, string token) {
            return base.Channel.getDataTable(selectCommand, tablename, token);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> getDataTableAsync(string selectCommand, string tablename, string token) {
            return base.Channel.getDataTableAsync(selectCommand, tablename, token);
        }
        
        public string delete_1_registration(string serialNumber, string token) {
            return base.Channel.delete_1_registration(serialNumber, token);
        }
        
        public System.Threading.Tasks.Task<string> delete_1_registrationAsync(string serialNumber, string token) {
            return base.Channel.delete_1_registrationAsync(serialNumber, token);
        }
    }
}
