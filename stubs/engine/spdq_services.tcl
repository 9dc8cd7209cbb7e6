# Stand-in for the product's native engine spdqdll.dll: the printer's job history for the services tab.
# The raw job log is `joblog` in the printer's folder (common.tcl), the $job...Cmd lines that
# MSTrace.ParseJobLog reads:
#   $jobStartCmd {<time>} -id <n> -name {<job>} -owner {<user>} -timeEst <s> -partTip T16 -supportTip T12
#       -partMatlName ABS -supportMatlName SR10 -partMatlAmt <in3> -supportMatlAmt <in3> -pack {<stls>} ...
#   $jobBuildStartCmd {<time>} -id <n> ...
#   $jobBuildDoneCmd {<time>} -id <n> -buildTime <s> -status {completed|aborted|failed} -partMatlAmt .. -supportMatlAmt ..
#   $jobDoneCmd {<time>} -id <n> ...

# raldeza_saveXmlJobLog <file>: the job log as XML, a Job row a job with the columns of the history grid in its order
# (times and durations in the form of raldezaXmlElement);
# an empty log gives an empty Job table (inline schema).
proc raldeza_saveXmlJobLog {file} {
    set dir [raldezaPrinter $::connectedIP]
    if {$dir eq ""} {
        return [raldezaUnable $::connectedIP]
    }
    set columns {jobName owner startTime completetime buildDuration estimatedBuildTime completionStatus partTip
        partMatlName partTotalMatl supportTotalMatl pack}
    set jobs [dict create]
    set log [file join $dir joblog]
    if {[file isfile $log]} {
        set f [open $log]
        set lines [split [read $f] \n]
        close $f
        foreach line $lines {
            if {![regexp {^\$(job\w*Cmd)\s+\{?(\d+)\}?\s+(.*)$} $line -> cmd time fields]} {
                continue
            }
            set fields [raldezaFlat $fields]
            set id [dict get $fields id]
            set job [expr {[dict exists $jobs $id] ? [dict get $jobs $id] : [dict create]}]
            switch -- $cmd {
                jobStartCmd {
                    foreach {column key} {jobName name owner owner estimatedBuildTime timeEst partTip partTip
                            partMatlName partMatlName partTotalMatl partMatlAmt supportTotalMatl supportMatlAmt pack pack} {
                        if {[dict exists $fields $key]} {
                            dict set job $column [dict get $fields $key]
                        }
                    }
                }
                jobBuildStartCmd {
                    dict set job startTime $time
                }
                jobBuildDoneCmd {
                    foreach {column key} {buildDuration buildTime completionStatus status partTotalMatl partMatlAmt
                            supportTotalMatl supportMatlAmt} {
                        if {[dict exists $fields $key]} {
                            dict set job $column [dict get $fields $key]
                        }
                    }
                }
                jobDoneCmd {
                    dict set job completetime $time
                }
            }
            dict set jobs $id $job
        }
    }
    set rows ""
    dict for {id job} $jobs {
        set row [dict create]
        foreach column $columns {
            dict set row $column [expr {[dict exists $job $column] ? [dict get $job $column] : ""}]
        }
        append rows [raldezaXmlElement Job $row]
    }
    set f [open $file w]
    fconfigure $f -encoding utf-8
    puts -nonewline $f "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<JobLog>\n[raldezaXmlSchema JobLog [list Job $columns]]$rows</JobLog>\n"
    close $f
    return ""
}
