# Stand-in for the product's native engine admindll.dll (printer administration). The printer is the folder
# of ::adminIP under $RALDEZA_PRINTERS (common.tcl); the code names printers to this engine only by name:
# adminModelerChanged looks the current one up in modeler.setup (default: this machine).

source [file join $::raldezaEngineDir engine common.tcl]

set ::adminIP 127.0.0.1
set ::serialNumber ""
set ::defaultPW ""
set ::adminRaldezaTimeData ""

# adminModelerChanged: the printer addressed follows the current modeler (setVar currentModeler {<name>}).
proc adminModelerChanged {name element} {
    set ip [raldezaModelerIP $::currentModeler]
    if {$ip ne ""} {
        set ::adminIP $ip
    }
    return ""
}

# The printer's general block as a dict of -keyword value, or an error text when it does not answer.
proc raldezaGeneral {} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        error [raldezaUnable $::adminIP]
    }
    set general {}
    catch {set general [dict get [raldezaReadStatus $dir] general]}
    return $general
}

# getAdminModelerState: the -modelerStatus of the printer's status.
proc getAdminModelerState {} {
    if {[catch {raldezaGeneral} general]} {
        return DISCONNECTED
    }
    if {[catch {dict get $general -modelerStatus} state]} {
        return UNKNOWN_STATE
    }
    return $state
}

proc getSerialNumber {} {
    set ::serialNumber ""
    if {![catch {raldezaGeneral} general] && [dict exists $general -productSerialNumber]} {
        set ::serialNumber [dict get $general -productSerialNumber]
    }
    return ""
}

proc modelMaterialList {} {
    set dir [raldezaPrinter $::adminIP]
    set names {}
    if {$dir ne "" && ![catch {dict get [raldezaReadStatus $dir] cassette} cassettes]} {
        foreach c $cassettes {
            if {[dict exists $c -name] && [dict get $c -name] ni $names} {
                lappend names [dict get $c -name]
            }
        }
    }
    return [join $names " "]
}

# getConfigFiles <name> <file>: the printer's configuration (`config` in its folder) copied to file.
proc getConfigFiles {name file} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        return [raldezaUnable $::adminIP]
    }
    set config [file join $dir config]
    if {![file exists $config]} {
        close [open $config w]
    }
    file copy -force $config $file
    return ""
}

# adminQueueReadyForUpgrade: "true" when the printer's queue is empty, as an upgrade needs.
proc adminQueueReadyForUpgrade {} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq "" || [llength [raldezaQueue [raldezaReadStatus $dir]]] != 0} {
        return false
    }
    return true
}

# sendFile <ip> <file> <user> <kind>: the file copied into the printer's folder.
proc sendFile {ip file user kind} {
    set dir [raldezaPrinter $ip]
    if {$dir eq ""} {
        return [raldezaUnable $ip]
    }
    file copy -force $file [file join $dir [file tail $file]]
    return ""
}

# sendScript purge: empties the printer's job history (`joblog` in its folder).
proc sendScript {script args} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        return [raldezaUnable $::adminIP]
    }
    if {$script ne "purge"} {
        return "Error: Unknown script $script"
    }
    close [open [file join $dir joblog] w]
    return ""
}

# The printer's clock is this machine's plus the offset kept in its folder (`timeOffset`).
proc raldezaTimeOffset {} {
    set file [file join [raldezaPrinter $::adminIP] timeOffset]
    if {[file exists $file]} {
        set f [open $file]
        set offset [string trim [read $f]]
        close $f
        return $offset
    }
    return 0
}

trace add variable ::adminRaldezaTimeData read {apply {args {
    set ::adminRaldezaTimeData [clock format [expr {[clock seconds] + [raldezaTimeOffset]}] -format {%m/%d/%Y %H:%M:%S}]
}}}

proc setAdminModelerTime {hour minute second day month year} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        return [raldezaUnable $::adminIP]
    }
    set t [clock scan [format {%04d-%02d-%02d %02d:%02d:%02d} $year $month $day $hour $minute $second] -format {%Y-%m-%d %H:%M:%S}]
    set f [open [file join $dir timeOffset] w]
    puts $f [expr {$t - [clock seconds]}]
    close $f
    return ""
}

# The admin password is the `password` file in the printer's folder ("" = none).
proc getAdminPassword {} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        return [raldezaUnable $::adminIP]
    }
    set file [file join $dir password]
    if {![file exists $file]} {
        return ""
    }
    set f [open $file]
    set pw [string trim [read $f]]
    close $f
    return $pw
}

# sendCommand admin <password>: sets the printer's admin password.
proc sendCommand {what password} {
    set dir [raldezaPrinter $::adminIP]
    if {$dir eq ""} {
        return [raldezaUnable $::adminIP]
    }
    set f [open [file join $dir password] w]
    puts $f $password
    close $f
    return ""
}

# The other command sets of this engine: admin_*.tcl beside this file.
raldezaSourceParts admin
